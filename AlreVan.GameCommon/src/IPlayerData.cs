/*
 * Per-player state: turn mode and whether a move is being determined, each with a change event. It
 * also holds identity fields such as army type, gamer tag, display name and picture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace AlreVan.GameCommon {
    /// <summary>
    /// This should probably undergo a name refactor to IPlayerViewData
    /// or something along those lines.
    /// </summary>
    public interface IPlayerData {
        event EventHandler<TurnModeChangedEventArgs> TurnModeChanged;
        event EventHandler<IsDeterminingMovedChangedEventArgs> IsDeterminingMoveChanged;
        TurnMode TurnMode { get; set; }
        /// <summary>
        /// Nullable, so a player can have no logical gamer index.
        /// </summary>
        LogicalGamerIndex? LogicalGamerIndex { get; set; }
        PlayerArmyType PlayerArmyType { get; set; }
        bool IsMyTurn { get; }
        bool IsDeterminingMove { get; set; }
        string GamerTag { get; set; }
        string DisplayName { get; set; }
        Texture2D GamerPicture { get; set; }
    }

    /// <summary>
    /// Four slots, One through Four.
    /// </summary>
    public enum LogicalGamerIndex {
        One, Two, Three, Four
    }
}
