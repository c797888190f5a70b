using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon.Menus
{
    /// <summary>
    /// A text menu read from player one's pad: up and down move the selection, A chooses the
    /// selected option. Subclasses add options with CreateOption in their constructor, then call
    /// SetOptionViewingArea.
    /// </summary>
    public class MainMenuScreen<TGameData, TGameSettings, TPlayerData> : Screen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        protected TextMenuScreenLayer menuLayer;

        public MainMenuScreen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage, string backgroundMusic)
            : base(game, backgroundImage, backgroundMusic)
        {
            // Built through the virtual factory, before any subclass constructor adds options.
            menuLayer = CreateMenuLayer();
            AddLayer(menuLayer);
        }

        /// <summary>
        /// Factory method for the menu layer; override to use a different TextMenuScreenLayer.
        /// </summary>
        public virtual TextMenuScreenLayer CreateMenuLayer()
        {
            return new TextMenuScreenLayer(this);
        }

        public void CreateOption(string text, MenuOption.OnSelected onSelectedDelegate)
        {
            menuLayer.CreateOption(text, onSelectedDelegate, true);
        }

        public void SetOptionViewingArea(Rectangle viewingRect)
        {
            menuLayer.SetOptionViewingArea(viewingRect);
        }

        public int OptionsCount { get { return menuLayer.OptionsCount; } }

        /// <summary>
        /// The first option is hovered the first time the menu shows; afterwards the selection is
        /// kept between visits.
        /// </summary>
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);

            if (Visible && menuLayer.SelectedOptionIndex < 0 && OptionsCount > 0)
            {
                menuLayer.SelectedOptionIndex = 0;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // A player queued by a win is asked for a rating here, between games.
            AskForRatingUtil.OkayToPromptIfNeeded();

            PlayerIndex playerIndex = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);

            // Down takes priority over up, and either one blocks A in the same frame.
            if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.DPadDown) ||
                InputHelper.GamePads[playerIndex].WasPressed(Buttons.LeftThumbstickDown))
            {
                menuLayer.SelectedOptionIndex += 1;
            }
            else if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.DPadUp) ||
                     InputHelper.GamePads[playerIndex].WasPressed(Buttons.LeftThumbstickUp))
            {
                menuLayer.SelectedOptionIndex -= 1;
            }
            else if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.A) && menuLayer.SelectedOptionIndex >= 0)
            {
                menuLayer.ChooseOption(menuLayer.SelectedOptionIndex);
            }
        }
    }
}
