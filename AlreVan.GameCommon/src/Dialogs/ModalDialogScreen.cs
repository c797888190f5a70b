using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon.Dialogs
{
    /// <summary>
    /// A screen drawn over its parent screen (if any) behind a semi-transparent layer. It is not in
    /// the screen map: it adds itself to the game's components, closed, and Open makes it update and
    /// draw. B on the pad that opened it closes it again; closed means neither Enabled nor Visible.
    /// </summary>
    public class ModalDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> : Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        private SemiTransparentScreenLayer _semiTransLayer;
        private PlayerIndex _playerIndexThatOpenedDialog;

        public LegendScreenLayer LegendScreenLayer { get; private set; }

        public ModalDialogScreen(Game<TGameData, TGameSettings, TPlayerData> game, Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> parentScreen)
            : base(game, null, null)
        {
            // The parent is drawn as this dialog's background, under the semi-transparent layer.
            if (parentScreen != null)
            {
                DialogParentScreenLayer parentLayer = new DialogParentScreenLayer(this, parentScreen);
                parentLayer.DrawOrder = -2;
                SetBackgroundLayer(parentLayer);
            }

            SemiTransparentScreenLayer slayer = new SemiTransparentScreenLayer(this);
            slayer.DrawOrder = -1;
            SetSemiTransLayer(slayer);

            LegendScreenLayer = new LegendScreenLayer(this, true);
            LegendScreenLayer.AddLegendEntry(Buttons.B, "Close");
            AddLayer(LegendScreenLayer);

            // Closed until Open. Components draw in DrawOrder, so the dialog comes after the screens;
            // being a component also lets the loading screen load its content.
            Enabled = false;
            Visible = false;
            DrawOrder = 1;
            game.Components.Add(this);
        }

        /// <summary>
        /// Stops drawing the parent screen behind the dialog (it is the background layer).
        /// </summary>
        public void NullifyParentScreen()
        {
            SetBackgroundLayer(null);
        }

        public void SetSemiTransLayer(SemiTransparentScreenLayer layer)
        {
            RemoveLayer(_semiTransLayer);
            _semiTransLayer = layer;
            AddLayer(_semiTransLayer);
        }

        /// <summary>
        /// Shows the dialog; only the given pad controls it.
        /// </summary>
        public void Open(PlayerIndex playerIndex)
        {
            _playerIndexThatOpenedDialog = playerIndex;
            Enabled = true;
            Visible = true;
        }

        public PlayerIndex GetPlayerIndexThatOpenedDialog()
        {
            return _playerIndexThatOpenedDialog;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (InputHelper.GamePads[_playerIndexThatOpenedDialog].WasPressed(Buttons.B))
            {
                Enabled = false;
                Visible = false;
            }
        }
    }
}
