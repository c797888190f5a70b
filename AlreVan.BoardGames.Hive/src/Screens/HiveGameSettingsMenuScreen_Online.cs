/*
 * When the online settings screen finishes, it replaces any open network session with a newly
 * created one that carries the current game settings, then routes to the online lobby. The session
 * type defaults to PlayerMatch but can be changed before OnFinished runs. Any of the three caught
 * creation failures is logged, sends the player back to the online main menu and shows a message.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Net;

namespace AlreVan.BoardGames.Hive.Screens
{
    /// <summary>
    /// Options Menu Screen
    /// </summary>
    public class HiveGameSettingsMenuScreen_Online : HiveGameSettingsMenuScreen
    {
        public NetworkSessionType NetworkSessionType
        {
            get;
            set;
        }

        public HiveGameSettingsMenuScreen_Online(Game<HiveGameData, HiveGameSettings, HivePlayerData> game) : base(game)
        {
            SetPreviousScreen(ScreenIdentifier.OnlineMultiplayerMainMenu);
            SetNextScreen(ScreenIdentifier.OnlineMultiplayerLobby);

            NetworkSessionType = NetworkSessionType.PlayerMatch;
        }

        public override void OnFinished()
        {
            base.OnFinished();
            // An existing session that is still open is disposed before a new one is assigned over
            // it, so it is not left running.
            if (Game.Controller.NetworkSession != null && !Game.Controller.NetworkSession.IsDisposed)
            {
                Game.Controller.NetworkSession.Dispose();
            }
            // Start a new game
            int maxLocalGamers = 2;
            int privateGamerSlots = 0;

            // Packs the current settings into the slots that LoadFromNetworkSessionProperties
            // reads back.
            NetworkSessionProperties networkSessionProperties = Game.Controller.GameData.GameSettings.ToNetworkSessionProperties();

            try
            {
                List<SignedInGamer> gamers = new List<SignedInGamer>(1);
                // Only the gamer at logical index One is added. Up to two local gamers are
                // allowed, and no private slots are reserved.
                gamers.Add(LogicalGamer.GetSignedInGamer(LogicalGamerIndex.One));

                Game.Controller.NetworkSession = NetworkSession.Create(NetworkSessionType,
                    gamers, maxLocalGamers, privateGamerSlots, networkSessionProperties);
                // With host migration on, the session can survive the host leaving. With join in
                // progress off, players cannot enter after the game has started.
                Game.Controller.NetworkSession.AllowHostMigration = true;
                Game.Controller.NetworkSession.AllowJoinInProgress = false;

                // Events are hooked only after the new session has been assigned and configured.
                Game.Controller.HookNetworkSessionEvents();

                Game.Data.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerLobby;
            }
            catch (NetworkException ex)
            {
                Logger.log(LogLevel.ERROR, "Network Exception while trying to create game: " + ex.Message);
                // Each failure falls back to the online main menu instead of the lobby set in the
                // try block.
                Game.Data.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerMainMenu;
                MessageBoxUtil.Notify("There was a network error. Unable to create a game right now.\n\nAre you using an Xbox LIVE Gold account?");
            }
            catch (InvalidOperationException ex)
            {
                Logger.log(LogLevel.ERROR, "InvalidOperationException while trying to create game: " + ex.Message);
                Game.Data.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerMainMenu;
                MessageBoxUtil.Notify("Something else was using the network. Please try again in a moment.\n\nIf this happens a couple of times in a row, please restart the game.", 5000);
            }
            catch (GamerPrivilegeException ex)
            {
                Logger.log(LogLevel.WARNING, "GamerPrivilegeException while trying to create game: " + ex.Message);
                Game.Data.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerMainMenu;
                MessageBoxUtil.Notify("None of the current players appear to be connected to an Xbox LIVE Gold account.\n\nPlease connect to Xbox LIVE and try again.", 5000);
            }
        }
    }
}
