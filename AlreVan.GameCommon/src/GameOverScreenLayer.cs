/*
 * Shows the end-of-game overlay and turns A or Y presses into the next screen choice. It draws the
 * outcome text over a centred banner, with a two-row button legend along the bottom of the
 * title-safe area. Two event handlers follow the game data. A change of game-over state sets
 * visibility and rebuilds the legend entries. Entering game over also plays the outcome sound and
 * holds the layer back until the ply animation finished event arrives; while held back, Update
 * ignores input and Draw draws nothing. LoadContent_DuringLoadingScreen must run before Draw,
 * since it computes the layout and creates the sprite batch.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon.Screens;
using Microsoft.Xna.Framework.Input;
using System;

namespace AlreVan.GameCommon
{
    public class GameOverScreenLayer : ScreenLayer
    {
        #region Graphics Data Members
        /// <summary>
        /// Icon size in pixels, matching the 40-pixel button textures; Draw spaces the legend from
        /// these constants rather than from the texture sizes.
        /// </summary>
        private const int buttonWidth = 40;
        private const int buttonHeight = 40;

        private Texture2D aButton;
        private Texture2D yButton;

        /// <summary>
        /// Drawn stretched to the legend's size and tinted black, to form the legend's backing box.
        /// </summary>
        private Texture2D semiTransparentPixel;

        private SpriteFont gameScreenFont;
        private SpriteFont gameOverFont;
        private Texture2D gameOverOverlay;
        RelativeSpriteBatch _spriteBatch;
        #endregion

        #region Other Data
        /// <summary>
        /// True from the moment the game ends until the ply animation finishes; while it is set,
        /// Update and Draw do nothing.
        /// </summary>
        bool _waitingForPlyAnimationToFinish;

        /// <summary>
        /// Holds the A and Y legend entries that UpdateLegend rebuilds; Draw lays out its own
        /// legend from the same two strings.
        /// </summary>
        LegendScreenLayer _legendSubLayer;
        #endregion

        #region ScreenLayer Constructor, Methods, and Properties 
        
        public GameOverScreenLayer(IScreen Screen)
            : base(Screen)
        {
            // The largest possible DrawOrder value, so no other layer can be ordered after this
            // one.
            DrawOrder = Int32.MaxValue;

            // Starts out visible if the game is already over when the layer is built.
            IsVisible = Screen.Game.Data.IsGameOver;

            _waitingForPlyAnimationToFinish = false;

            _legendSubLayer = new LegendScreenLayer(Screen, true);

            UpdateLegend();

            

            // Both handlers stay subscribed to the game data until Shutdown.
            Screen.Game.Data.GameOverStateChangedCallback += Data_GameOverStateChanged;
            Screen.Game.Data.PlyAnimationFinished += Data_PlyAnimationFinished;
        }

        public override void Shutdown()
        {
            base.Shutdown();
            // Removes both handlers so the game data stops calling into this layer once it is shut
            // down.
            Screen.Game.Data.GameOverStateChangedCallback -= Data_GameOverStateChanged;
            Screen.Game.Data.PlyAnimationFinished -= Data_PlyAnimationFinished;
        }

        /// <summary>
        /// Clears before adding, so repeated calls always leave exactly two entries. The A label
        /// names the online lobby only while a network session exists and is not disposed; a
        /// disposed session counts as a local game.
        /// </summary>
        void UpdateLegend()
        {
            _legendSubLayer.ClearEntries();

            if (Screen.Game.Controller.NetworkSession != null &&
                !Screen.Game.Controller.NetworkSession.IsDisposed)
            {
                _legendSubLayer.AddLegendEntry(Buttons.A, "to return to Online Lobby");
            }
            else
            {
                _legendSubLayer.AddLegendEntry(Buttons.A, "to return to Main Menu");
            }

            _legendSubLayer.AddLegendEntry(Buttons.Y, "to view Statistics");
        }

        void Data_GameOverStateChanged(object sender, EventArgs e)
        {
            // Reads the current flag from the game data, not from the event arguments.
            OnGameOverStateChanged(Screen.Game.Data.IsGameOver);
        }

        /// <summary>
        /// Called when the game over state changes.
        /// 
        /// When shown, this layer will determine (from Game.Data) who the winner was
        /// and draw the appropriate game over overlay.
        /// 
        /// When hidden, this layer resets itself and become ready to show again when needed.
        /// </summary>
        /// <param name="NewGameOverState"></param>
        public virtual void OnGameOverStateChanged(bool NewGameOverState)
        {
            IsVisible = NewGameOverState;

            UpdateLegend();

            if (NewGameOverState == true)
            {
                // Copies the players into a fresh list, which is handed to the outcome's sound
                // call.
                List<IPlayer> playerListForSound = new List<IPlayer>();

                foreach (IPlayer player in Screen.Game.Data.Players)
                {
                    playerListForSound.Add(player);
                }

                Screen.Game.Data.GameOutcome.PlayGameOverSound(playerListForSound);

                // Update and Draw stay idle from here until Data_PlyAnimationFinished clears the
                // flag.
                _waitingForPlyAnimationToFinish = true;
            }
        }

        void Data_PlyAnimationFinished(object sender, EventArgs e)
        {
            _waitingForPlyAnimationToFinish = false;
        }

        /// <summary>
        /// While the overlay shows, A on a player's pad ends the game (a network game goes where
        /// GameHasEnded sends it, a local one to the main menu) and Y shows the statistics.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Input is ignored while the overlay is hidden or the final ply is still animating.
            if (!IsVisible || _waitingForPlyAnimationToFinish)
                return;

            // Players are checked in list order, and the first pad showing A or Y ends the scan,
            // so only one press acts per frame. Players without a logical gamer index have no pad
            // and are skipped. On a single pad, A is tested before Y, so pressing both picks A.
            foreach (IPlayer player in Screen.Game.Data.Players)
            {
                if (player.Data.LogicalGamerIndex == null)
                    continue;
                GamePadHelper pad = InputHelper.GamePads[LogicalGamer.GetPlayerIndex(player.Data.LogicalGamerIndex.Value)];
                if (pad.WasPressed(Buttons.A))
                {
                    // Set first; the GameEnded handler overrides it for a network game.
                    Screen.Game.Data.NextScreenIdentifier = ScreenIdentifier.MainMenu;
                    Screen.Game.Controller.GameHasEnded(true);
                    break;
                }
                if (pad.WasPressed(Buttons.Y))
                {
                    // Only the next screen changes; GameHasEnded is not called for Y.
                    Screen.Game.Data.NextScreenIdentifier = ScreenIdentifier.HighScoreScreen;
                    break;
                }
            }
        }

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();

            LoadContentFromDisk();
        }

        /// <summary>
        /// Loads the textures and fonts, then places the overlay at the top of the title-safe area,
        /// centred across it. Example: safe area X 64 and Width 1152 with an 800-wide overlay gives
        /// 64 + 576 - 400 = 240. The integer division happens before Math.Floor, so the floor
        /// changes nothing.
        /// </summary>
        private void LoadContentFromDisk()
        {
            gameOverOverlay = MotiveUtil.LoadContent<Texture2D>("Textures/game_over_empty");

            aButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerButtonA_40");
            yButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerButtonY_40");

            gameScreenFont = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold24");
            gameOverFont = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold60");

            semiTransparentPixel = MotiveUtil.LoadContent<Texture2D>("Textures/semiTransparentPixel");
            
            Rectangle titleSafeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();

            gameOverOverlay_yOffset = titleSafeArea.Y;
            gameOverOverlay_xOffset = titleSafeArea.X + (int)Math.Floor((double)(titleSafeArea.Width / 2 - gameOverOverlay.Width / 2));

            // The outcome text box is the overlay inset by 10 on every side, so an 800x200 overlay
            // gives a 780x180 box.
            int padding = 10;
            this.outcomeBoundaries = new Rectangle(
                gameOverOverlay_xOffset + padding,
                gameOverOverlay_yOffset + padding,
                gameOverOverlay.Width - 2 * padding,
                gameOverOverlay.Height - 2 * padding);

            IGraphicsDeviceService graphicsService =
                Screen.Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            // The sprite batch is only created here, so Draw depends on content having been loaded
            // first.
            _spriteBatch = new RelativeSpriteBatch(graphicsService.GraphicsDevice);
        }

        int gameOverOverlay_xOffset;
        int gameOverOverlay_yOffset;

        Rectangle outcomeBoundaries;

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Nothing is drawn until the ply animation has finished.
            if (!_waitingForPlyAnimationToFinish)
            {
                // Immediate mode draws each sprite in call order, so the overlay, outcome text,
                // backing box, icons and labels stack in the order below.
                _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

                Color tintColor = Color.White;

                _spriteBatch.Draw(gameOverOverlay, new Vector2(gameOverOverlay_xOffset, gameOverOverlay_yOffset), Color.White);

                string outcomeString = string.Empty;

                // With no outcome set, an empty string is drawn.
                if (Screen.Game.Data.GameOutcome != null)
                {
                    outcomeString = Screen.Game.Data.GameOutcome.GetOutcomeString();
                }

                MotiveUtil.DrawString(_spriteBatch, gameOverFont, outcomeString, this.outcomeBoundaries);

                #region Legend Drawing Code

                int legend_spacing = 7;
                int legend_verticalPadding = 10;
                // Two rows of 40-pixel buttons, with 10 pixels above, between and below them:
                // 10+40+10+40+10 = 110.
                int legend_height = legend_verticalPadding + buttonHeight + legend_verticalPadding + buttonHeight + legend_verticalPadding;
                Rectangle titleSafeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();
                // The legend's bottom edge sits on the bottom edge of the title-safe area.
                int legend_yPos = titleSafeArea.Y + titleSafeArea.Height - legend_height;

                // Picks the same label, by the same session test, that UpdateLegend uses.
                string to_return_string;
                if (Screen.Game.Controller.NetworkSession != null &&
                        !Screen.Game.Controller.NetworkSession.IsDisposed)
                {
                    to_return_string = "to return to Online Lobby";
                }
                else
                {
                    to_return_string = "to return to Main Menu";
                }
                string to_view_statistics_string = "to view Statistics";

                // The wider of the two labels sets the box width, so both rows fit.
                int text_width = Math.Max(
                    (int)gameScreenFont.MeasureString(to_return_string).X,
                    (int)gameScreenFont.MeasureString(to_view_statistics_string).X);

                // Example: a 300-pixel label gives 7+40+7+300+7 = 361.
                int legend_width = legend_spacing + buttonWidth + legend_spacing + text_width + legend_spacing;

                // Centred the same way as the overlay: a safe width of 1152 and a legend of 361
                // give 576 - 180 = 396 from the safe area's left edge.
                int legend_xPos = titleSafeArea.X + (int)Math.Floor((double)(titleSafeArea.Width / 2 - legend_width / 2));

                Vector2 first_buttonPos = new Vector2(legend_xPos + legend_spacing, legend_yPos + legend_verticalPadding);

                // Centres the text on the 40-pixel icon: a 30-pixel line moves down (40-30)/2 = 5.
                // Text taller than 40 gets a negative offset and rises above the icon's top.
                Vector2 first_textPos = new Vector2(first_buttonPos.X + buttonWidth + legend_spacing,
                    first_buttonPos.Y + (buttonHeight - (int)gameScreenFont.MeasureString(to_return_string).Y) / 2);

                Vector2 second_buttonPos = new Vector2(first_buttonPos.X, first_buttonPos.Y + buttonHeight + legend_verticalPadding);

                Vector2 second_textPos = new Vector2(second_buttonPos.X + buttonWidth + legend_spacing,
                    second_buttonPos.Y + (buttonHeight - (int)gameScreenFont.MeasureString(to_view_statistics_string).Y) / 2); ;


                // The source rectangle sets the drawn size, so the pixel texture covers the whole
                // legend box.
                _spriteBatch.Draw(semiTransparentPixel, new Vector2(legend_xPos, legend_yPos),
                    new Rectangle(0, 0, legend_width, legend_height), Color.Black);

                _spriteBatch.Draw(aButton, first_buttonPos, tintColor);
                _spriteBatch.DrawString(gameScreenFont,
                    to_return_string,
                    first_textPos, tintColor);

                _spriteBatch.Draw(yButton, second_buttonPos, tintColor);
                _spriteBatch.DrawString(gameScreenFont,
                    to_view_statistics_string,
                    second_textPos, tintColor);
                #endregion

                _spriteBatch.End();
            }
        }        
        #endregion
    }
}
