/*
 * Abstract screen for entering codes that unlock extras. The constructor splits the title-safe
 * area into an explanation text panel on the left and an extras list on the right, then adds a
 * legend for A and B. Each time the screen becomes visible, the two panels are cut to end above
 * the legend, and the message and extras are refreshed. In Update, player one's A opens the guide
 * keyboard, whose callback passes any non-empty text to ProcessUnlockCode, and B asks for the main
 * menu. Subclasses supply code handling and this game's own code, and may override the extras list
 * and the message.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon.Animations;
using AlreVan.GameCommon.Screens;
using AlreVan.GameCommon.Screens.ScreenLayers;

namespace AlreVan.GameCommon.Screens
{
    public abstract class UnlockScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        : Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        private LegendScreenLayer _legendScreenLayer;
        private TextBlobScreenLayer _explanationLayer;
        private UnlockScreen_AllExtrasLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> _extrasLayer;

        /// <summary>
        /// A null background image makes the constructor install a solid black background layer.
        /// </summary>
        private static string BG_IMAGE = null;
        /// <summary>
        /// The music is named by the enum member's ToString text.
        /// </summary>
        private static string BG_MUSIC = HiveSound.Music_Ambiance.ToString();

        public UnlockScreen(Game<TGameData, TGameSettings, TPlayerData> game)
            : this(game, BG_IMAGE, BG_MUSIC)
        {
            
        }

        public UnlockScreen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage, string backgroundMusic)
            : base(game, backgroundImage, backgroundMusic)
        {
            // Only a missing image gets the black layer; with an image, the base screen's
            // background is kept.
            if (backgroundImage == null)
            {
                SetBackgroundLayer(new AlreVan.GameCommon.Screens.ScreenLayers.SolidColorBackgroundLayer(this, Color.Black));
            }

            Rectangle titleSafeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();
            // Floor plus taking the remainder on the right keeps the halves gap-free: a width of
            // 1181 gives 590 on the left and 591 on the right.
            int halfWidth = (int)Math.Floor(titleSafeArea.Width / 2.0);
            Rectangle leftHalfBoundingRect = new Rectangle(titleSafeArea.X,
                                                           titleSafeArea.Y,
                                                           halfWidth,
                                                           titleSafeArea.Height);
            // The right half starts exactly where the left half ends.
            Rectangle rightHalfBoundingRect = new Rectangle(titleSafeArea.X + halfWidth,
                                                            titleSafeArea.Y,
                                                            titleSafeArea.Width - halfWidth,
                                                            titleSafeArea.Height);

            _explanationLayer = new TextBlobScreenLayer(this);
            _explanationLayer.BorderColor = Color.Black;
            _explanationLayer.BoundingRectangle = leftHalfBoundingRect;
            // The message is built again on each show in OnVisibleChanged, so it reflects trial
            // mode at that time.
            _explanationLayer.Message = GetExplanationMessage();
            AddLayer(_explanationLayer);

            _extrasLayer = new UnlockScreen_AllExtrasLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>(this);
            _extrasLayer.BoundingRectangle = rightHalfBoundingRect;
            AddLayer(_extrasLayer);


            _legendScreenLayer = new LegendScreenLayer(this, true); // lock buttons
            _legendScreenLayer.AddLegendEntry(Buttons.A, "Enter Code");
            _legendScreenLayer.AddLegendEntry(Buttons.B, "Back to Main Menu");
            AddLayer(_legendScreenLayer);
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);

            // Panel heights are set only when the screen is shown, since they depend on where the
            // legend ends up.
            if (Visible)
            {
                int legendPadding = 10;

                // Sizes must be calculated before GetBoundingRectangle is read, or the legend's Y
                // may not be ready yet.
                _legendScreenLayer.AssureSizesAreCalculated();
                // Height runs from the panel top to 10 px above the legend; a panel at y 36 with
                // the legend at y 640 gets height 594.
                _explanationLayer.BoundingRectangle = new Rectangle(_explanationLayer.BoundingRectangle.X,
                                                                      _explanationLayer.BoundingRectangle.Y,
                                                                      _explanationLayer.BoundingRectangle.Width,
                                                                      (_legendScreenLayer.GetBoundingRectangle().Y - _explanationLayer.BoundingRectangle.Y) - legendPadding);

                _extrasLayer.BoundingRectangle = new Rectangle(_extrasLayer.BoundingRectangle.X,
                                                               _extrasLayer.BoundingRectangle.Y,
                                                               _extrasLayer.BoundingRectangle.Width,
                                                               (_legendScreenLayer.GetBoundingRectangle().Y - _extrasLayer.BoundingRectangle.Y) - legendPadding);
                
                _explanationLayer.Message = GetExplanationMessage();
                _extrasLayer.Refresh();
            }
        }

        /// <summary>
        /// Override this method to specify how to get to/activate the unlock screen.
        /// By default, it says that you can hit A to enter the code.
        /// If you are the game with the unlock code, it also returns the code you should
        /// give to people who want to unlock their extras in other games.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetExplanationMessage()
        {
            // When GetCodeFromThisGame returns null or empty, only this line is shown.
            string message = "If you have a code to unlock extras for this game, press \"A\" to enter the code.";
            
            string codeToGive = GetCodeFromThisGame();
            if (!string.IsNullOrEmpty(codeToGive))
            {
                // In trial mode the code is held back and a purchase prompt is shown instead.
                if (GuideUtil.IsTrialMode)
                {
                    message += "\n\n\nBuy the full version of this game to get a code that you can use to unlock extras in other games. The code will appear here after you buy the game.";
                }
                else
                {
                    message += "\n\n\n\nIf you play other games by AlreVan Game Studios, use this code to show that you've bought this game:";
                    message += "\n\nYour Unlock Code:\n" + codeToGive;
                }
            }

            return message;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // No input is handled while the guide is open, so A cannot start a second keyboard
            // request and B cannot leave the screen.
            if (!GuideUtil.IsVisible)
            {
                // Only the pad mapped to logical player one is read.
                if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)].WasPressed(Buttons.A))
                {
                    // The keyboard opens asynchronously with empty default text and no state
                    // object, and the entered text arrives in UnlockCodeEntered_Callback.
                    GuideUtil.BeginShowKeyboardInput(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One),
                                                     "Enter Code",
                                                     "Enter your code to unlock extras!",
                                                     "",
                                                     UnlockCodeEntered_Callback,
                                                     null);
                }
                else if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)].WasPressed(Buttons.B))
                {
                    // Leaving is requested by setting the next screen identifier, not by switching
                    // screens here.
                    Game.Data.NextScreenIdentifier = ScreenIdentifier.MainMenu;
                }
            }
        }

        private void UnlockCodeEntered_Callback(IAsyncResult result)
        {
            // A null or empty entry is ignored, so ProcessUnlockCode only ever gets non-empty
            // text.
            if (result != null && result.IsCompleted)
            {
                string codeEntered = GuideUtil.EndShowKeyboardInput(result);
                if (!string.IsNullOrEmpty(codeEntered))
                {
                    ProcessUnlockCode(codeEntered);
                }
            }
        }

        public abstract void ProcessUnlockCode(string codeEntered);

        /// <summary>
        /// Override this method to build the list of unlockable extras in your game.
        /// This is where you'd load savedata to determine if any of these extras
        /// have been unlocked.
        /// </summary>
        /// <returns></returns>
        public virtual List<UnlockableExtra> GetUnlockableExtras()
        {
            // The default is an empty list, meaning the game offers no extras.
            List<UnlockableExtra> list = new List<UnlockableExtra>();
            return list;
        }

        /// <summary>
        /// Returning null or empty leaves the code section out of the explanation message.
        /// </summary>
        public abstract string GetCodeFromThisGame();
    }
}
