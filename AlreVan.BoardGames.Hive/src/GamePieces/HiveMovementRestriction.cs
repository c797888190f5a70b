/*
 * Defines the six ways a Hive piece can be blocked from moving and the player-facing message for
 * each. Each value is a distinct bit: 1<<0 through 1<<5 give 1, 2, 4, 8, 16 and 32. Spider and the
 * other piece classes hand one of these back through the restriction out parameter, and
 * RESTRICTION_STRINGS turns it into text to show.
 */
using System;
using System.Collections.Generic;
using AlreVan.BoardGames.BoardGameCommon;

namespace AlreVan.BoardGames.Hive.GamePieces
{
	public class HiveMovementRestriction : MovementRestriction
	{
		/// <summary>
		/// The private constructor means these static fields are the only instances, so callers
		/// compare against them directly.
		/// </summary>
		public static readonly HiveMovementRestriction OneHiveRule = new HiveMovementRestriction(1 << 0);
		public static readonly HiveMovementRestriction FreedomToMove = new HiveMovementRestriction(1 << 1);
		public static readonly HiveMovementRestriction NotOwner = new HiveMovementRestriction(1 << 2);
		public static readonly HiveMovementRestriction Pillbug_Stunned = new HiveMovementRestriction(1 << 3);
		public static readonly HiveMovementRestriction Pillbug_CantMoveLastPieceMoved = new HiveMovementRestriction(1 << 4);
		public static readonly HiveMovementRestriction Pillbug_CantMoveStack = new HiveMovementRestriction(1 << 5);

		/// <summary>
		/// Keyed by the static instances above, with one entry for each restriction declared in
		/// this class.
		/// </summary>
		public static readonly Dictionary<HiveMovementRestriction, String> RESTRICTION_STRINGS = new Dictionary<HiveMovementRestriction, string>()
													{
														{OneHiveRule, "Can't move this piece without violating the One Hive rule."},
														{FreedomToMove, "This piece doesn't have Freedom To Move."},
														{NotOwner, "You do not own this piece."},
														{Pillbug_Stunned, "This piece was just moved by your opponent's pillbug and can't be moved this turn."},
														{Pillbug_CantMoveLastPieceMoved, "This piece can't be moved by a pillbug because it was just moved on the last turn."},
														{Pillbug_CantMoveStack, "Pillbugs cannot move stacked pieces."},
													};

		/// <summary>
		/// Passes the bit value to MovementRestriction; being private, it keeps new restrictions
		/// from being created outside this class.
		/// </summary>
		private HiveMovementRestriction(int Value)
			: base(Value)
		{
		}
	}
}
