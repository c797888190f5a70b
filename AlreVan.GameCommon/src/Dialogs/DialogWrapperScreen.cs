using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon;

namespace AlreVan.GameCommon.Dialogs
{
    /// <summary>
    /// Wraps a ModalDialogScreen in its own screen: opens the dialog when this screen becomes visible, and returns to the previous screen once the dialog is neither enabled nor visible.
    /// This is useful when it is not desirable to build a full menu-Screen-GameFlow-stage for a dialog.
    /// </summary>
    public class DialogWrapperScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> : 
        Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        #region Fields
        private ModalDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> _dialogScreen;
        private ScreenIdentifier _previousScreenIdentifier;
        #endregion

        #region Initialization
        public DialogWrapperScreen(Game<TGameData, TGameSettings, TPlayerData> game,
            ModalDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> dialogScreen,
            ScreenIdentifier previousScreenToReturnTo)
            :this(game, dialogScreen, previousScreenToReturnTo, null)
        {
        }

        public DialogWrapperScreen(Game<TGameData, TGameSettings, TPlayerData> game,
            ModalDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> dialogScreen,
            ScreenIdentifier previousScreenToReturnTo,
            String backgroundImage)
            : base(game, backgroundImage, null)
        {
            // Disable the background inherited from parent class:
            this.SetBackgroundLayer(null);

            this._previousScreenIdentifier = previousScreenToReturnTo;
            this._dialogScreen = dialogScreen;
            // Detaching the parent makes the dialog draw only over the layers this wrapper
            // provides.
            _dialogScreen.NullifyParentScreen();

            this.SetBackgroundLayer(null);

            if (null == backgroundImage)
            {
                // No background image: darken everything behind the dialog.
                _dialogScreen.SetBackgroundLayer(null);
                SemiTransparentScreenLayer slayer = 
                    new SemiTransparentScreenLayer(this, 1.0f, Color.Black);
                // Negative draw orders place these layers beneath the dialog's own content, with
                // the background at -2 below the overlay at -1.
                slayer.DrawOrder = -1;
                _dialogScreen.SetSemiTransLayer(slayer);
            }
            else
            {
                SemiTransparentScreenLayer slayer =
                    new SemiTransparentScreenLayer(this, 0.0f, Color.White);
                slayer.DrawOrder = -1;
                _dialogScreen.SetSemiTransLayer(slayer);

                // Give the modal dialog the background image:
                IBackgroundLayer layer =
                    new SimpleTextureBackgroundLayer(_dialogScreen, backgroundImage);
                layer.DrawOrder = -2;
                _dialogScreen.SetBackgroundLayer(layer);
            }
        }

        public ModalDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> GetDialogScreen()
        {
            return this._dialogScreen;
        }
        #endregion

        #region Updates
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
            // The dialog is opened each time the wrapper becomes visible, not only once.
            if (base.Visible)
            {
                //the wrapper is visible so open the real dialog screen
                _dialogScreen.Open(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
            }
        }
            
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The wrapper returns to the previous screen only when the dialog is both disabled and
            // hidden, which is the dialog's closed state.
            if (!_dialogScreen.Enabled && !_dialogScreen.Visible)
            {
                // Dialog screen has closed, so return to the previous screen:
                Game.Data.NextScreenIdentifier = _previousScreenIdentifier;
            }
        }
        #endregion
    }
}
