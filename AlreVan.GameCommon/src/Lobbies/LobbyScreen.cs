using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon.Lobbies
{
    /// <summary>
    /// A lobby of player slots. Each slot reads its own player's input; an empty local slot is
    /// joined with Start or A on its pad. OnFinished is called once at least the minimum number of
    /// slots is occupied and every occupied slot is ready. B or Back returns to
    /// PreviousScreenIdentifier when no slot is holding the lobby open.
    /// </summary>
    public class LobbyScreen<TGameData, TGameSettings, TPlayerData> : Screen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, IRemotePlayerData, new()
    {
        protected Game<TGameData, TGameSettings, TPlayerData> _game;
        protected LegendScreenLayer legendScreenLayer;
        protected IScreenLayer lobbyScreenLayer;

        private List<LobbyPlayerSlot> _slots = new List<LobbyPlayerSlot>();
        private int _minOccupiedSlots;
        /// <summary>
        /// Set by OnFinished, cleared each time the lobby shows, so it finishes once per visit.
        /// </summary>
        private bool _hasFinished;
        private NetworkSession _hookedSession;

        public ScreenIdentifier PreviousScreenIdentifier { get; set; }

        public LobbyScreen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage, string backgroundMusic, int minOccupiedSlots)
            : base(game, backgroundImage, backgroundMusic)
        {
            _game = game;
            _minOccupiedSlots = minOccupiedSlots;
            PreviousScreenIdentifier = ScreenIdentifier.MainMenu;

            lobbyScreenLayer = new LobbyScreenLayer<TGameData, TGameSettings, TPlayerData>(this);
            AddLayer(lobbyScreenLayer);

            legendScreenLayer = new LegendScreenLayer(this, true);
            legendScreenLayer.AddLegendEntry(Buttons.B, "Back");
            AddLayer(legendScreenLayer);
        }

        #region Slots

        public void AddSlot(LobbyPlayerSlot slot)
        {
            _slots.Add(slot);
        }

        public void ClearSlots()
        {
            _slots.Clear();
        }

        public int NumSlots()
        {
            return _slots.Count;
        }

        public LobbyPlayerSlot GetSlot(int index)
        {
            return _slots[index];
        }

        #endregion

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);

            // While shown, slots follow the gamers joining and leaving a live network session.
            if (Visible)
            {
                _hasFinished = false;
                NetworkSession session = _game.Controller.NetworkSession;
                if (session != null && !session.IsDisposed)
                {
                    _hookedSession = session;
                    _hookedSession.GamerJoined += NetworkSession_GamerJoined;
                    _hookedSession.GamerLeft += NetworkSession_GamerLeft;
                }
            }
            else if (_hookedSession != null)
            {
                _hookedSession.GamerJoined -= NetworkSession_GamerJoined;
                _hookedSession.GamerLeft -= NetworkSession_GamerLeft;
                _hookedSession = null;
            }
        }

        /// <summary>
        /// Slots with no local gamer and no network gamer yet (remote slots) are filled from the
        /// session.
        /// </summary>
        private void NetworkSession_GamerJoined(object sender, GamerJoinedEventArgs args)
        {
            foreach (LobbyPlayerSlot slot in _slots)
            {
                if (!slot.LogicalGamerIndex.HasValue && slot.GetNetworkGamer() == null)
                {
                    slot.RefreshSlot(_hookedSession);
                }
            }
        }

        private void NetworkSession_GamerLeft(object sender, GamerLeftEventArgs args)
        {
            foreach (LobbyPlayerSlot slot in _slots)
            {
                if (!args.Gamer.IsLocal && slot.GetNetworkGamer() == args.Gamer)
                {
                    slot.SetNetworkGamer(null);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Indexed, since a slot's input handlers may change the lobby.
            for (int i = 0; i < _slots.Count; i++)
            {
                _slots[i].Update(gameTime);
            }

            // Joining is checked after the slots have updated, so the same press does not also
            // make the new player ready.
            bool canBackOut = true;
            bool backPressed = false;
            foreach (LobbyPlayerSlot slot in _slots)
            {
                if (slot.LogicalGamerIndex.HasValue)
                {
                    GamePadHelper pad = InputHelper.GamePads[LogicalGamer.GetPlayerIndex(slot.LogicalGamerIndex.Value)];
                    if (slot is LobbyPlayerSlot_LocalPlayer && !slot.IsOccupied &&
                        (pad.WasPressed(Buttons.Start) || pad.WasPressed(Buttons.A)))
                    {
                        slot.IsOccupied = true;
                    }
                    backPressed |= pad.WasPressed(Buttons.B) || pad.WasPressed(Buttons.Back);
                }
                if (slot.IsPreventingBackingOutOfLobby())
                {
                    canBackOut = false;
                }
            }

            if (canBackOut && backPressed)
            {
                Game.Data.NextScreenIdentifier = PreviousScreenIdentifier;
            }
            else if (!_hasFinished)
            {
                int occupiedSlots = 0;
                bool allReady = true;
                foreach (LobbyPlayerSlot slot in _slots)
                {
                    if (slot.IsOccupied)
                    {
                        occupiedSlots++;
                        allReady &= slot.IsReady;
                    }
                }
                if (occupiedSlots >= _minOccupiedSlots && allReady)
                {
                    OnFinished();
                }
            }
        }

        /// <summary>
        /// Overrides add the players in slot order first, then call this. Each player takes its
        /// slot's gamertag, name and picture (the game's HUD and high scores read them), and a
        /// player whose slot holds a network gamer gets that gamer (the local online player gets
        /// its own here).
        /// </summary>
        public virtual void OnFinished()
        {
            _hasFinished = true;

            var players = _game.Data.Players;
            for (int i = 0; i < _slots.Count && i < players.Count; i++)
            {
                TPlayerData data = players[i].Data;
                data.GamerTag = _slots[i].GetGamerTag();
                data.DisplayName = _slots[i].GetPlayerName();
                data.GamerPicture = _slots[i].GetGamerPicture();
                NetworkGamer gamer = _slots[i].GetNetworkGamer();
                if (gamer != null)
                {
                    data.NetworkGamer = gamer;
                }
            }
        }
    }
}
