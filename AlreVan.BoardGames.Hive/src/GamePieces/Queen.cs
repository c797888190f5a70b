/*
 * Works out the Queen's moves: one step to an adjacent space that passes the freedom-to-move
 * checks and keeps contact with the hive. This is allowed only on its owner's turn, only if
 * lifting the Queen keeps the hive connected, and never while it is stunned. Each query also
 * merges in any move a Pillbug can force on the Queen. Placement adds a tournament-rule
 * restriction at the start of the game. GetValidMoves fills one list per instance, so each call
 * overwrites the result of the previous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.GamePieces
{
	public class Queen : HiveGamePiece<Queen>
	{
		public override HiveGamePieceType PieceType
		{
			get
			{
				return HiveGamePieceType.Queen;
			}
		}

		/// <summary>
		/// This buffer is returned directly by GetValidMoves. Callers must finish reading it before
		/// the next call on this piece.
		/// </summary>
		private BList<BoardCoord2D> validMoves = Factory<BList<BoardCoord2D>>.Create(5);

		[Obsolete("Do not use. This is only for creating objects that will be reclaimed by the Factory.")]
		public Queen()
		{
		}

		public override bool IsValidPlacement(HiveBoard board, HiveGameSettings gameSettings, BoardCoord2D destination)
		{
			bool isValid = false;
			if (base.IsValidPlacement(board, gameSettings, destination))
			{
				// With tournament rules on, the Queen cannot be placed while the board holds fewer
				// than two pieces, so neither of the first two placements can be the Queen.
				if (gameSettings.TournamentRules && board.NumPieces < 2)
				{
					isValid = false;
				}
				else
				{
					isValid = true;
				}
			}
			return isValid;
		}

		public override IReadOnlyList<BoardCoord2D> GetValidMoves(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction)
		{
			restriction = MovementRestriction.None;

			validMoves.Clear();
			// A stunned Queen gets no moves at all, not even Pillbug-powered ones, and the
			// restriction reports the stun.
			if (mySpace.Coord != board.StunnedPieceLocation)
			{
				// This stays null when the one-hive check was never run. The three-state value is
				// handed to the Pillbug helper.
				bool? obeysOHR = null;
				if (Owner == playerWhoseTurnItIs)
				{
					if (IsFreeToMoveFrom(board, mySpace))
					{
						obeysOHR = ObeysOneHiveRule(board, mySpace);
						if (obeysOHR.Value)
						{
							// Space is cleared while destinations are examined and put back after
							// the loop. Any early exit added inside the loop must restore it too.
							HiveSpace backupSpace = Space;
							Space = null;
							for (int i = 0; i < mySpace.AdjacentCoords.Count; i++)
							{
								BoardCoord2D destination = mySpace.AdjacentCoords[i];
								if (IsFreeToMoveTo(board, mySpace, destination) && !validMoves.Contains(destination))						{
									bool hadToInstantiate = false;
									HiveSpace destinationSpace = board.GetSpace(destination);
									// An empty destination has no space object, so a temporary one
									// is made from the factory just to count its neighbours, then
									// disposed.
									if (destinationSpace == null)
									{
										destinationSpace = Factory<HiveSpace>.Create(destination);
										hadToInstantiate = true;
									}
									// The destination must have more than one occupied neighbour.
									// A space touching only one occupied space is rejected.
									if (destinationSpace.NumOccupiedAdjacentSpaces(board) > 1)
									{
										validMoves.Add(destination);
									}
									if (hadToInstantiate)
									{
										destinationSpace.Dispose();
									}
								}
							}
							Space = backupSpace;
						}
						else
						{
							// Each restriction records the first rule that blocked the Queen's own
							// movement. The Pillbug helper receives it by ref and may change it.
							restriction = HiveMovementRestriction.OneHiveRule;
						}
					}
					else
					{
						restriction = HiveMovementRestriction.FreedomToMove;
					}
				}
				else
				{
					restriction = HiveMovementRestriction.NotOwner;
				}

				// This runs even when the Queen cannot move itself, for example on the opponent's
				// turn, because a Pillbug may still be able to move it.
				Pillbug.AddValidPillbugPoweredMoves(this, board, mySpace, playerWhoseTurnItIs, validMoves, obeysOHR, ref restriction);
			}
			else
			{
				restriction = HiveMovementRestriction.Pillbug_Stunned;
			}
			return validMoves;
		}

		/// <summary>
		/// Applies the same checks as GetValidMoves but stops at the first success and reports no
		/// restriction. The temporary space is disposed before the break, so nothing is left
		/// undisposed.
		/// </summary>
		public override bool HasAtLeastOneMove(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs)
		{
			bool atLeastOne = false;
			if (mySpace.Coord != board.StunnedPieceLocation)
			{
				bool? obeysOHR = null;
				if (Owner == playerWhoseTurnItIs && IsFreeToMoveFrom(board, mySpace))
				{
					obeysOHR = ObeysOneHiveRule(board, mySpace);
					if (obeysOHR.Value)
					{
						HiveSpace backupSpace = Space;
						Space = null;
						for (int i = 0; i < mySpace.AdjacentCoords.Count; i++)
						{
							BoardCoord2D destination = mySpace.AdjacentCoords[i];
							if (IsFreeToMoveTo(board, mySpace, destination))
							{
								bool hadToInstantiate = false;
								HiveSpace destinationSpace = board.GetSpace(destination);
								if (destinationSpace == null)
								{
									destinationSpace = Factory<HiveSpace>.Create(destination);
									hadToInstantiate = true;
								}

								int numOccAdjSpaces = destinationSpace.NumOccupiedAdjacentSpaces(board);

								if (hadToInstantiate)
								{
									destinationSpace.Dispose();
								}

								if (numOccAdjSpaces > 1)
								{
									atLeastOne = true;
									break;
								}
							}
						}
						Space = backupSpace;
					}
				}
				// Pillbug moves are looked for only when the Queen has no move of its own.
				if (!atLeastOne)
				{
					atLeastOne = Pillbug.HasAtLeastOnePillbugPoweredMove(this, board, mySpace, playerWhoseTurnItIs, obeysOHR);
				}
			}
			return atLeastOne;
		}

		/// <summary>
		/// If the destination is reachable through a Pillbug, the Pillbug path is used even when a
		/// plain step would also reach it. Otherwise the path is the single destination.
		/// </summary>
		public override void GetPathForMove(HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, BList<BoardCoord2D> path, HivePlayerArmyType playerWhoseTurnItIs)
		{
			if (Pillbug.IsValidPillbugPoweredMove(this, board, Space, destCoords, playerWhoseTurnItIs))
			{
				Pillbug.GetPathForPillbugPoweredMove(board, sourceCoords, destCoords, path, playerWhoseTurnItIs);
			}
			else
			{
				path.Add(destCoords);
			}
		}

		/// <summary>
		/// For a plain step, the destination must be adjacent and different from the Queen's space.
		/// It must also pass both freedom checks and the one-hive rule. Finally, its list of
		/// contiguous occupied neighbours, minus the Queen's own space, must not be empty. If the
		/// plain step fails, the Pillbug check decides.
		/// </summary>
		public override bool IsValidMove(HiveBoard board, HiveSpace mySpace, BoardCoord2D destination, HivePlayerArmyType playerWhoseTurnItIs)
		{
			bool isValid = false;
			if (mySpace.Coord != board.StunnedPieceLocation)
			{
				if (Owner == playerWhoseTurnItIs && mySpace.Coord != destination && HexSpace.AreAdjacent(mySpace.Coord, destination) && IsFreeToMoveTo(board, mySpace, destination) && IsFreeToMoveFrom(board, mySpace) && ObeysOneHiveRule(board, mySpace))
				{
					bool hadToInstantiate = false;
					HiveSpace destinationSpace = board.GetSpace(destination);
					if (destinationSpace == null)
					{
						destinationSpace = Factory<HiveSpace>.Create(destination);
						hadToInstantiate = true;
					}
					// This is a pooled list of up to six neighbours. It is disposed right after
					// the count is read.
					BList<HiveSpace> occAdjSpaces = Factory<BList<HiveSpace>>.Create(6);
					destinationSpace.GetContiguousOccupiedAdjacentSpaces(board, occAdjSpaces);
					occAdjSpaces.Remove(mySpace);

					if (occAdjSpaces.Count > 0)
					{
						isValid = true;
					}

					occAdjSpaces.Dispose();

					if (hadToInstantiate)
					{
						destinationSpace.Dispose();
					}
				}
				if (!isValid)
				{
					isValid = Pillbug.IsValidPillbugPoweredMove(this, board, mySpace, destination, playerWhoseTurnItIs);
				}
			}

			return isValid;
		}
	}
}
