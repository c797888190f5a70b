using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.Hive.Screens;
using AlreVan.BoardGames.Hive.Screens.Lobbies;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Menus;
using AlreVan.GameCommon.Player;
using Xunit;

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// Online play over the loopback session stand-in: the running program on one side, a session
    /// (and for a game a HiveController of its own) made by the test on the other. Online play is
    /// for the paid game, so each test sets the trial stand-in to paid and puts it back.
    /// </summary>
    [Collection("Game")]
    public class OnlineTests
    {
        readonly GameFixture game;

        public OnlineTests(GameFixture fixture)
        {
            game = fixture;
        }

        void Paid(IEnumerable script, int timeoutSeconds = 60)
        {
            Guide.SimulateTrialMode = false;
            try
            {
                game.Run(script, timeoutSeconds);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        static SignedInGamer[] PlayerOne
        {
            get { return new[] { Gamer.SignedInGamers[PlayerIndex.One] }; }
        }

        /// <summary>
        /// Finds the sessions on this machine as the online menu does and joins the first.
        /// </summary>
        static NetworkSession JoinFirstFound()
        {
            NetworkSessionProperties search = new NetworkSessionProperties();
            search[0] = 2;
            AvailableNetworkSessionCollection found = NetworkSession.EndFind(
                NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, PlayerOne, search, null, null));
            return NetworkSession.Join(found[0]);
        }

        /// <summary>
        /// Moves a menu's highlight (menus keep it between visits) to the given item.
        /// </summary>
        IEnumerable Highlight(Type screenType, ScreenIdentifier screen, int index)
        {
            yield return game.On(screen);
            var menu = (MenuScreenLayer)screenType.GetField("menuLayer", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(game.Game.GetScreenByIdentifier(screen));
            while (menu.SelectedOptionIndex != index)
                yield return game.Press(menu.SelectedOptionIndex < index ? Buttons.DPadDown : Buttons.DPadUp);
        }

        /// <summary>
        /// From the main menu through its "2 Player - Online" item to the given item of the online
        /// games menu: 0 Quick Match, 1 Join Existing Game, 2 Create New Game.
        /// </summary>
        IEnumerable OnlineMenuItem(int index)
        {
            yield return Highlight(typeof(MainMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>), ScreenIdentifier.MainMenu, 3);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.OnlineMultiplayerMainMenu);
            if (((HiveOnlineGamesMenuScreen)game.Game.GetScreenByIdentifier(ScreenIdentifier.OnlineMultiplayerMainMenu)).GamesListHasFocus)
                yield return game.Press(Buttons.DPadLeft);
            yield return Highlight(typeof(OnlineGamesMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>), ScreenIdentifier.OnlineMultiplayerMainMenu, index);
            yield return game.Press(Buttons.A);
        }

        /// <summary>
        /// Back from the online games menu, with the main menu's highlight at the top again.
        /// </summary>
        IEnumerable BackToMainMenu()
        {
            yield return game.Press(Buttons.B);
            yield return Highlight(typeof(MainMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>), ScreenIdentifier.MainMenu, 0);
        }

        [Fact]
        public void HostStartsWithAJoinerRefusesAThirdAndEndsWhenTheJoinerLeaves()
        {
            Paid(HostLobby());
        }

        IEnumerable HostLobby()
        {
            // "Create New Game", then the settings as they stand.
            yield return OnlineMenuItem(2);
            yield return game.On(HiveScreenIdentifier.GameSettingsScreen_Online);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.OnlineMultiplayerLobby);

            var lobby = (HiveOnlineMultiplayerLobbyScreen)game.Game.GetScreenByIdentifier(ScreenIdentifier.OnlineMultiplayerLobby);
            NetworkSession joiner = JoinFirstFound();
            // The lobby was shown before the joiner came; its remote slot fills from GamerJoined.
            yield return (Func<bool>)(() => lobby.GetSlot(1).GetNetworkGamer() != null);
            Assert.Equal(joiner.LocalGamers[0].Gamertag, lobby.GetSlot(1).GetNetworkGamer().Gamertag);
            joiner.LocalGamers[0].IsReady = true;
            yield return (Func<bool>)(() => lobby.GetSlot(1).IsReady);

            Assert.Throws<NetworkException>(() => JoinFirstFound());

            // The host gets ready and starts; the joiner follows.
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.PlayingMainGame);
            yield return (Func<bool>)(() => { joiner.Update(); return joiner.SessionState == NetworkSessionState.Playing; });

            // The joiner leaves: the host's game ends and it waits in the lobby for another.
            joiner.Dispose();
            yield return game.On(ScreenIdentifier.OnlineMultiplayerLobby);
            // B leaves the host's slot, which leaves the lobby and ends the session.
            yield return game.Press(Buttons.B);
            yield return game.On(ScreenIdentifier.OnlineMultiplayerMainMenu);
            Assert.True(game.Controller.NetworkSession.IsDisposed);
            yield return BackToMainMenu();
        }

        [Fact]
        public void JoinerFollowsTheHostIntoAGameAndLeavesWhenTheHostDoes()
        {
            Paid(JoinerGame());
        }

        IEnumerable JoinerGame()
        {
            HiveGameSettings settings = new HiveGameSettings();
            settings.Colors = HiveSetting_Colors.P1_IsWhite;
            settings.WhoGoesFirst = HiveSetting_WhoGoesFirst.P1;
            NetworkSession host = NetworkSession.Create(NetworkSessionType.PlayerMatch, PlayerOne, 2, 0, settings.ToNetworkSessionProperties());

            // "Join Existing Game", and once the search (run when the menu shows) has listed the
            // host, the first in the list.
            yield return OnlineMenuItem(1);
            var onlineMenu = game.Game.GetScreenByIdentifier(ScreenIdentifier.OnlineMultiplayerMainMenu);
            FieldInfo search = typeof(OnlineGamesMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>)
                .GetField("_gameSearch", BindingFlags.NonPublic | BindingFlags.Instance);
            yield return (Func<bool>)(() => search.GetValue(onlineMenu) == null);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.OnlineMultiplayerLobby);
            Assert.Equal(2, host.AllGamers.Count);
            yield return game.Press(Buttons.A);
            yield return (Func<bool>)(() => host.AllGamers[1].IsReady);

            // The host's side, set up as the lobby's OnFinished does on a host.
            HiveController hive = NewController();
            hive.NetworkSession = host;
            hive.NewGame();
            var local = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.White);
            local.Controller = new HivePlayerController(local, hive);
            local.Data.NetworkGamer = host.LocalGamers[0];
            var remote = new RemotePlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.Black, host.AllGamers[1]);
            remote.Controller = new HiveRemotePlayerController(remote, hive);
            hive.GameData.AddPlayer(local);
            hive.GameData.AddPlayer(remote);
            hive.ConfigureByGameSettings(settings);
            host.StartGame();
            yield return game.On(ScreenIdentifier.PlayingMainGame);

            // The joiner read the host's settings: player one (the host) is White and moves first.
            HiveGameSettings seen = new HiveGameSettings(game.Controller.NetworkSession.SessionProperties);
            Assert.Equal(settings.RandGenSeed, seen.RandGenSeed);
            Assert.Equal(HivePlayerArmyType.White, game.Game.Data.Players[0].Data.PlayerArmyType);
            Assert.False(game.Game.Data.Players[0].IsLocal);

            for (int i = 0; i < 4; i++)
            {
                HivePlayerController mover = (HivePlayerController)(i % 2 == 0 ? hive : game.Controller).GetActivePlayer().Controller;
                Assert.Equal(i % 2 == 0, mover == local.Controller);
                mover.EnactPly(AnyLegalPly(mover));
                yield return (Func<bool>)(() =>
                {
                    remote.Controller.Update(new GameTime());
                    return hive.GameData.PlyHistory.Count == game.Game.Data.PlyHistory.Count;
                });
                Assert.Equal(Pieces(hive.GameData.Board), Pieces(game.Game.Data.Board));
            }

            // The host leaves: the joiner's game ends and it is back at the online menu.
            host.Dispose();
            yield return game.On(ScreenIdentifier.OnlineMultiplayerMainMenu);
            yield return BackToMainMenu();
        }

        [Fact]
        public void TheListedGameIsJoinedWhenAFullSessionWasFoundBeforeIt()
        {
            Paid(JoinPastAFullSession());
        }

        IEnumerable JoinPastAFullSession()
        {
            // A full session on the first port, then an open one: only the open one is listed.
            NetworkSessionProperties properties = new NetworkSessionProperties();
            properties[0] = 2;
            NetworkSession full = NetworkSession.Create(NetworkSessionType.PlayerMatch, PlayerOne, 1, 0, properties);
            NetworkSession open = NetworkSession.Create(NetworkSessionType.PlayerMatch, PlayerOne, 2, 0, properties);
            try
            {
                yield return OnlineMenuItem(1);
                var onlineMenu = game.Game.GetScreenByIdentifier(ScreenIdentifier.OnlineMultiplayerMainMenu);
                FieldInfo search = typeof(OnlineGamesMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>)
                    .GetField("_gameSearch", BindingFlags.NonPublic | BindingFlags.Instance);
                yield return (Func<bool>)(() => search.GetValue(onlineMenu) == null);
                yield return game.Press(Buttons.A);
                yield return game.On(ScreenIdentifier.OnlineMultiplayerLobby);
                Assert.Equal(2, open.AllGamers.Count);
                Assert.Single(full.AllGamers);
            }
            finally
            {
                full.Dispose();
                open.Dispose();
            }
            // The host has gone, so the lobby gives way to the online menu.
            yield return game.On(ScreenIdentifier.OnlineMultiplayerMainMenu);
            yield return BackToMainMenu();
        }

        [Fact]
        public void APlyWhoseSenderHasLeftIsSkipped()
        {
            Paid(PlyWhoseSenderHasLeft());
        }

        IEnumerable PlyWhoseSenderHasLeft()
        {
            HiveGameSettings settings = new HiveGameSettings();
            NetworkSession host = NetworkSession.Create(NetworkSessionType.PlayerMatch, PlayerOne, 2, 0, settings.ToNetworkSessionProperties());
            NetworkSession joiner = JoinFirstFound();
            yield return (Func<bool>)(() => { host.Update(); return host.AllGamers.Count == 2; });

            // The host's side, with the joiner as the remote player whose turn it is.
            HiveController hive = NewController();
            hive.NetworkSession = host;
            hive.NewGame();
            var remote = new RemotePlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.Black, host.AllGamers[1]);
            remote.Controller = new HiveRemotePlayerController(remote, hive);
            hive.GameData.AddPlayer(remote);
            remote.Data.TurnMode = TurnMode.Active;

            // The joiner sends its first tile and leaves before the host reads it.
            PacketWriter writer = new PacketWriter();
            Factory<HivePly_Placement>.Create(HiveController.DEFAULT_STARTING_COORDS).Write(writer);
            joiner.LocalGamers[0].SendData(writer, SendDataOptions.Reliable | SendDataOptions.InOrder);
            joiner.Dispose();
            yield return (Func<bool>)(() => { host.Update(); return host.AllGamers.Count == 1; });
            Assert.True(host.LocalGamers[0].IsDataAvailable);
            remote.Controller.Update(new GameTime());
            Assert.Empty(hive.GameData.PlyHistory);
            host.Dispose();
        }

        HiveController NewController()
        {
            HiveController hive = new HiveController();
            // Game sets these in the program: GameData (internal setter) and the game the
            // controller clears input on after each turn.
            typeof(GameController<HiveGameData, HiveGameSettings, HivePlayerData>).GetProperty("GameData")
                .SetValue(hive, new HiveGameData());
            typeof(HiveController).GetField("_game", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hive, game.Game);
            return hive;
        }

        static IHivePly AnyLegalPly(HivePlayerController mover)
        {
            var root = mover.GetRootNode();
            BList<IPly> plies = Factory<BList<IPly>>.Create();
            mover.GetAllPossiblePlies(root, plies);
            IHivePly ply = (IHivePly)plies[plies.Count - 1];
            root.Dispose();
            return ply;
        }

        static List<string> Pieces(HiveBoard board)
        {
            return board.Pieces.Select(p => p.Owner + " " + p.PieceType + " " + p.Space.Coord).OrderBy(s => s).ToList();
        }
    }
}
