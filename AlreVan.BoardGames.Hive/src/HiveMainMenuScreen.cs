/*
 * Builds the main menu. Each option is a callback that sets Game.Data.NextScreenIdentifier, and
 * another part of the game reads that value to switch screens. Online play is gated on trial mode,
 * sign-in and account privileges, and trial players get an offer to buy the full game instead.
 * When the menu becomes visible again, the high-score networking session is rebuilt if it is
 * missing or disposed.
 */
using System;
using Microsoft.Xna.Framework;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Menus;

namespace AlreVan.BoardGames.Hive
{
    public class HiveMainMenuScreen : MainMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>
    {
        /// <summary>
        /// With the options' row height, it fixes the height of the visible menu area in the
        /// constructor.
        /// </summary>
        private const int HEIGHT_PER_OPTION = 46;

        private const int MENU_VIEWING_AREA_X = 85;
        private const int MENU_VIEWING_AREA_Y = 265;
        private const int MENU_VIEWING_AREA_WIDTH = 450;

        private static String BG_IMAGE = "Textures/title_frame";
        private static String BG_MUSIC = HiveSound.BG_Inventor.ToString();

        public HiveMainMenuScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
            : base(game, BG_IMAGE, BG_MUSIC)
        {
            // Options appear in the order they are created here, and each one is bound to a method
            // of this class or to game.Exit.
            CreateOption("Play vs Computer", new MenuOption.OnSelected(SinglePlayer));
            CreateOption("2 Player - Normal", new MenuOption.OnSelected(LocalMultiplayer));
            CreateOption("2 Player - Pass-n-Play", new MenuOption.OnSelected(Hotseat));
            CreateOption("2 Player - Online", new MenuOption.OnSelected(OnlineMultiplayer));
            CreateOption("How To Play", new MenuOption.OnSelected(StartTutorial));
            CreateOption("Credits", new MenuOption.OnSelected(StartCredits));
            CreateOption("High Scores", new MenuOption.OnSelected(StartHighScoreScreen));
            CreateOption("Unlock Extras", new MenuOption.OnSelected(StartUnlock));
            if (!GuideUtil.IsTrialMode)
            {
                CreateOption("Exit", new MenuOption.OnSelected(game.Exit));
            }
            else
            {
                CreateOption("Exit", new MenuOption.OnSelected(game.Exit));
            }
            // Must come after every CreateOption call because it reads OptionsCount. With nine
            // options the area is 46 × 9 = 414 high, at (85, 265) and 450 wide.
            SetOptionViewingArea(new Rectangle(MENU_VIEWING_AREA_X, MENU_VIEWING_AREA_Y, MENU_VIEWING_AREA_WIDTH, HEIGHT_PER_OPTION * OptionsCount));
        }

        public override TextMenuScreenLayer CreateMenuLayer()
        {
            return new TextMenuScreenLayer(this);
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
            if (Visible)
            {
                // The session is rebuilt when the networking object is missing, has no current
                // session, or that session is disposed. Every test is short-circuited, so
                // CurrentSession is never called on a null object.
                if (GameBase.HighscoresNetworking == null || GameBase.HighscoresNetworking.CurrentSession() == null || GameBase.HighscoresNetworking.CurrentSession().IsDisposed)
                {
                    if (Game.Controller.NetworkSession != null && !Game.Controller.NetworkSession.IsDisposed)
                    {
                        // A live controller network session is disposed before high-score
                        // networking is initialised again.
                        Game.Controller.NetworkSession.Dispose();
                    }
                    Game.InitializeHighscores2Networking();
                }
            }
        }

        public void SinglePlayer()
        {
            Game.Data.NextScreenIdentifier = HiveScreenIdentifier.SinglePlayerLobby;
        }

        public void LocalMultiplayer()
        {
            Game.Data.NextScreenIdentifier = HiveScreenIdentifier.LocalMultiplayerLobby;
        }

        public void Hotseat()
        {
            Game.Data.NextScreenIdentifier = HiveScreenIdentifier.HotseatLobby;
        }

        public void OnlineMultiplayer()
        {
            // Trial players are offered a purchase instead of going to the online menu.
            if (GuideUtil.IsTrialMode)
            {
                // No message box is opened while the guide is already showing.
                if (!GuideUtil.IsVisible)
                {
                    int dollars = 1;
                    int ms_pointsPerDollar = 80;
                    // The price shown to the player comes from these two values: 80 points per
                    // dollar × 1 dollar = 80 points.
                    int msPoints = ms_pointsPerDollar * dollars;

                    GuideUtil.BeginShowMessageBox(LogicalGamer.GetPlayerIndex(0),
                        "Would you like to buy now - " + msPoints + " MS points?",
                        "Xbox does not allow Online play in Trial mode.\n\nWould you like to buy the full game now for " + msPoints + " MS points? (that's like " + dollars + " US dollar" + (dollars == 1 ? "" : "s") + ")",
                        new String[] { "Buy full version", "No, $" + dollars + " is too much!" },
                        0,
                        Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert,
                        result =>
                        {
                            int? option = GuideUtil.EndShowMessageBox(result);
                            // If the box is dismissed without picking a button, option has no
                            // value and nothing happens.
                            if (option.HasValue)
                            {
                                // Index 0 is the first button in the array above, "Buy full
                                // version", and any other choice gets the friendly notice.
                                if (option == 0)
                                {
                                    // The purchase screen is opened only after the guide showing
                                    // this message box has closed.
                                    GuideUtil.WaitUntilGuideIsNotVisible();
                                    GuideUtil.UserWantsToBuy(LogicalGamer.GetPlayerIndex(0));
                                }
                                else
                                {
                                    MessageBoxUtil.Notify("We love you anyway.  You should change your mind and buy it though.  Caffeine costs money!", 5000);
                                }
                            }
                        },
                        null);
                }
            }
            else
            {
                // Full-version players must have a signed-in gamer for logical index One whose
                // privileges allow online sessions before the online menu opens. Otherwise a
                // notice explains which requirement failed.
                Microsoft.Xna.Framework.GamerServices.SignedInGamer gamer = LogicalGamer.GetSignedInGamer(LogicalGamerIndex.One);
                if (gamer == null)
                {
                    MessageBoxUtil.Notify("Please sign into an account with access to play online.\n\nPress the big xbox 'guide' button on your controller to sign in.", 3000);
                }
                else if (!gamer.Privileges.AllowOnlineSessions)
                {
                    MessageBoxUtil.Notify("This account does not appear to be able to play Online Sessions. Either it does not have an Xbox LIVE Gold account or parental controls prevent it.\n\nPress the big xbox 'guide' button on your controller to sign in with a different account.", 5000);
                }
                else
                {
                    Game.Data.NextScreenIdentifier = GameCommon.ScreenIdentifier.OnlineMultiplayerMainMenu;
                }
            }
        }

        public void StartCredits()
        {
            Game.Data.NextScreenIdentifier = HiveScreenIdentifier.Credits;
        }

        public void StartHighScoreScreen()
        {
            // The cast throws InvalidCastException if the screen registered under HighScoreScreen
            // has a different generic type.
            GameCommon.Screens.HighScoreScreen<HiveGameData, HiveGameSettings, HivePlayerData,
                GameCommon.IBackgroundLayer> scoreScreen = (GameCommon.Screens.HighScoreScreen<HiveGameData, HiveGameSettings, HivePlayerData,
                GameCommon.IBackgroundLayer>)Game.GetScreenByIdentifier(GameCommon.ScreenIdentifier.HighScoreScreen);
            scoreScreen.LogicalGamerIndexThatOpenedScreen = LogicalGamerIndex.One; // Who gets to back out of hte high score screen by pressig B
            // The gamer index is set before the screen switch, so it is already in place when the
            // high-score screen shows.
            Game.Data.NextScreenIdentifier = GameCommon.ScreenIdentifier.HighScoreScreen;
        }

        public void StartUnlock()
        {
            Game.Data.NextScreenIdentifier = GameCommon.ScreenIdentifier.UnlockScreen;
        }

        public void StartTutorial()
        {
            Game.Data.NextScreenIdentifier = HiveScreenIdentifier.Instructions;
        }
    }
}
