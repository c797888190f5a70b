/*
 * Lobby screen whose CreateGame either goes straight to hosting with default settings or sends the
 * player to the online settings screen. Both paths first set that settings screen's session type
 * to PlayerMatch, so games created here use that type.
 */
using AlreVan.GameCommon;
using AlreVan.GameCommon.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace AlreVan.BoardGames.Hive.Screens
{
    public class HiveOnlineGamesMenuScreen : OnlineGamesMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>
    {
        private static string BG_IMAGE = "Textures/hive_lobby_bg";
        private static string BG_MUSIC = HiveSound.PutTheUnreachablesToSea.ToString();

        public HiveOnlineGamesMenuScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
            : base(game, BG_IMAGE, BG_MUSIC, AlreVan.GameCommon.ScreenIdentifier.OnlineMultiplayerLobby)
        {
        }

        protected override void CreateGame(bool quickCreateWithNoGui)
        {
            HiveGameSettingsMenuScreen_Online screen = (HiveGameSettingsMenuScreen_Online)Game.GetScreenByIdentifier(HiveScreenIdentifier.GameSettingsScreen_Online);
            screen.NetworkSessionType = Microsoft.Xna.Framework.Net.NetworkSessionType.PlayerMatch;

            // On the quick path the settings are reset and the settings screen's OnFinished is
            // called directly, running its finish step without that screen being shown.
            if (quickCreateWithNoGui)
            {
                // The settings object is created only if it is missing. RestoreDefaults then resets it, so
                // a quick game never keeps earlier choices.
                if (Game.Controller.GameData.GameSettings == null)
                    Game.Controller.GameData.GameSettings = new HiveGameSettings();
                Game.Controller.GameData.GameSettings.RestoreDefaults();
                HiveGameSettingsMenuScreen_Online gameSettingsScreen = (HiveGameSettingsMenuScreen_Online)Game.GetScreenByIdentifier(HiveScreenIdentifier.GameSettingsScreen_Online);
                gameSettingsScreen.OnFinished();
            }
            else
            {
                // The settings screen is opened by naming it as the next screen; the PlayerMatch
                // session type set above stays on it.
                Game.Data.NextScreenIdentifier = HiveScreenIdentifier.GameSettingsScreen_Online;
            }
        }



    }
}
