/*
 * Read-only EventArgs carriers for game events: a turn-mode change with old and new modes, a flag
 * for whether a move is being determined, a new player army type, and a percent change with old
 * and new values.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Event data for a change of the turn mode.
    /// </summary>
    public class TurnModeChangedEventArgs : EventArgs
    {
        public TurnMode OldTurnMode { get; private set; }
        public TurnMode NewTurnMode { get; private set; }

        public TurnModeChangedEventArgs(TurnMode OldTurnMode, TurnMode NewTurnMode)
        {
            this.OldTurnMode = OldTurnMode;
            this.NewTurnMode = NewTurnMode;
        }
    }

    public class IsDeterminingMovedChangedEventArgs : EventArgs
    {
        public bool IsDeterminingMove { get; private set; }

        public IsDeterminingMovedChangedEventArgs(bool IsDeterminingMove)
        {
            this.IsDeterminingMove = IsDeterminingMove;
        }
    }

    /// <summary>
    /// The type constraint lets handlers receive the exact PlayerArmyType subclass without casting.
    /// </summary>
    public class ArmyChangedEventArgs<TPlayerArmyType> : EventArgs
        where TPlayerArmyType : PlayerArmyType
    {
        public TPlayerArmyType NewPlayerArmyType { get; private set; }

        public ArmyChangedEventArgs(TPlayerArmyType NewPlayerArmyType)
        {
            this.NewPlayerArmyType = NewPlayerArmyType;
        }
    }

    /// <summary>
    /// Both values are carried so that handlers can work out the change, e.g. old 40 and new 55
    /// give a step of 15.
    /// </summary>
    public class PercentChangedEventArgs : EventArgs
    {
        public Int32 OldPercent { get; private set; }
        public Int32 NewPercent { get; private set; }
        public PercentChangedEventArgs(Int32 oldPercent, Int32 newPercent)
        {
            this.OldPercent = oldPercent;
            this.NewPercent = newPercent;
        }
    }
}
