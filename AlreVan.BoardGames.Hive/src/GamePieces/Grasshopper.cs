using System.Linq;
using System.Collections.Generic;
using AlreVan.GameCommon;
using AlreVan.BoardGames.BoardGameCommon;
using System;

namespace AlreVan.BoardGames.Hive.GamePieces
{
	/// <summary>
	/// Grasshopper - moves in a straight line over the board.
	/// The grasshopper jumps over one or more pieces along one of the six hex directions and
	/// lands on the first free space after them, so it cannot jump over pieces and remain in the same place.
	/// </summary>
	public class Grasshopper : HiveGamePiece<Grasshopper>
	{
		public override HiveGamePieceType PieceType
		{ get { return HiveGamePieceType.Grasshopper; } }
		#region Retained Collections
		/// <summary>A precached list to return for anything needing to get the moves that this piece can make.
		/// This is non-static because it's supposed to only be used in single-threaded contexts</summary>
		BList<BoardCoord2D> validMoves = Factory<BList<BoardCoord2D>>.Create(6);
		#endregion

		[Obsolete]
		public Grasshopper() {}

		/// <summary>
		/// Returns a collection of coords for which this piece can move.
		/// </summary>
		public override IReadOnlyList<BoardCoord2D> GetValidMoves(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction)
		{
			// The same list is returned on every call, so a caller's earlier result is cleared and
			// overwritten here; copy it before calling again.
			validMoves.Clear();
			restriction = MovementRestriction.None;
			// A stunned piece gets no moves at all, not even Pillbug-powered ones, so this returns
			// before the Pillbug step below.
			if (mySpace.Coord == board.StunnedPieceLocation)
			{
				restriction = HiveMovementRestriction.Pillbug_Stunned;
				return validMoves;
			}

			// Stays null when the owner or freedom checks fail, which tells the Pillbug helper
			// that the One Hive rule was never evaluated.
			bool? obeysOneHiveRule = null;
			if (Owner == playerWhoseTurnItIs)
			{
				if (IsFreeToMoveFrom(board, mySpace))
				{
					obeysOneHiveRule = ObeysOneHiveRule(board, mySpace);
					if (obeysOneHiveRule.Value)
					{
						// Check every occupied adjacent tile
						BList<HiveSpace> adjacentOccupied = Factory<BList<HiveSpace>>.Create(6);
						mySpace.GetContiguousOccupiedAdjacentSpaces(board, adjacentOccupied);

						//populate validMoves with the first free space behind each line of pieces
						foreach (HiveSpace adjOccupied in adjacentOccupied)
						{
							// The jump direction is fixed by the neighbour it starts over, so the
							// grasshopper always hops over at least one piece and never lands next
							// to where it began.
							HexDirection dir = HexSpace.DirectionToGetFromAToB(mySpace.Coord, adjOccupied.Coord);
							HiveSpace nextInLine = adjOccupied;
							BoardCoord2D dest;
							do
							{
								dest = HexSpace.CoordsInDirection(nextInLine.Coord, dir);
								nextInLine = board.GetSpace(dest);
							} while (nextInLine != null && !nextInLine.IsEmpty());

							// Two neighbours can never share a direction, but the Contains check
							// keeps the list free of duplicates anyway.
							if (IsFreeToMoveTo(board, mySpace, dest) && !validMoves.Contains(dest))
							{
								validMoves.Add(dest);
							}
						}

						// The scratch list comes from the factory, so it is handed back here after
						// use.
						adjacentOccupied.Dispose();
					}
					else
					{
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

			// Runs on every path that gets past the stun check, even when this piece cannot move
			// itself, because a Pillbug may still be able to move it.
			Pillbug.AddValidPillbugPoweredMoves(this, board, mySpace, playerWhoseTurnItIs, validMoves, obeysOneHiveRule, ref restriction);

			return validMoves;
		}

		public override void GetPathForMove(HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, BList<BoardCoord2D> path, HivePlayerArmyType playerWhoseTurnItIs)
		{
			// A destination the Pillbug can reach uses the Pillbug's path; the straight jump only
			// needs its landing point.
			if (Pillbug.IsValidPillbugPoweredMove(this, board, Space, destCoords, playerWhoseTurnItIs))
			{
				Pillbug.GetPathForPillbugPoweredMove(board, sourceCoords, destCoords, path, playerWhoseTurnItIs);
				return;
			}

			// Default case: move in a straight line
			path.Add(destCoords);
		}

		public override bool HasAtLeastOneMove(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs)
		{
			bool hasMove = false;
			// Mirrors GetValidMoves but stops at the first landing spot found, and it does not
			// report a restriction reason.
			if (mySpace.Coord == board.StunnedPieceLocation)
			{
				// Can't make any moves with a stunned piece
				return false;
			}
			bool? obeysOneHiveRule = null;
			if (Owner == playerWhoseTurnItIs && this.IsFreeToMoveFrom(board, mySpace))
			{
				obeysOneHiveRule = ObeysOneHiveRule(board, mySpace);
				if (obeysOneHiveRule.Value)
				{
					//Check every occupied adjacent tile
					BList<HiveSpace> adjacentOccupied = Factory<BList<HiveSpace>>.Create(6);
					mySpace.GetContiguousOccupiedAdjacentSpaces(board, adjacentOccupied);

					//look for a free space behind any line of pieces
					foreach (HiveSpace adjOccupied in adjacentOccupied)
					{
						HexDirection dir = HexSpace.DirectionToGetFromAToB(mySpace.Coord, adjOccupied.Coord);
						HiveSpace nextInLine = adjOccupied;
						BoardCoord2D dest;
						do
						{
							dest = HexSpace.CoordsInDirection(nextInLine.Coord, dir);
							nextInLine = board.GetSpace(dest);
						} while (nextInLine != null && !nextInLine.IsEmpty());
						if (IsFreeToMoveTo(board, mySpace, dest))
						{
							hasMove = true;
							break;
						}
					}
					adjacentOccupied.Dispose();
				}//end if ObeysOneHiveRule
			}//end if UseFreedomToMove

			// Pillbug moves are looked for only when the piece has no jump of its own.
			if (hasMove == false)
			{
				hasMove = Pillbug.HasAtLeastOnePillbugPoweredMove(this, board, mySpace, playerWhoseTurnItIs, obeysOneHiveRule);
			}
			return hasMove;
		}

		public override bool IsValidMove(HiveBoard board, HiveSpace mySpace, BoardCoord2D destination, HivePlayerArmyType playerWhoseTurnItIs)
		{
			if (mySpace.Coord == board.StunnedPieceLocation)
			{
				// Can't make any moves with a stunned piece
				return false;
			}
			bool isValidMove = false;
			if (Owner == playerWhoseTurnItIs)
			{
				MovementRestriction reason;
				// The reason from this call is discarded; only membership of the destination
				// matters here.
				IReadOnlyList<BoardCoord2D> valid = GetValidMoves(board, mySpace, playerWhoseTurnItIs, out reason);
				isValidMove = valid.Contains(destination);
			}

			// If the Grasshopper as-is can't reach the destination point, then this might be a Pillbug-assisted
			// Grasshopper move.
			if (isValidMove == false)
			{
				isValidMove = Pillbug.IsValidPillbugPoweredMove(this, board, mySpace, destination, playerWhoseTurnItIs);
			}

			return isValidMove;
		}

		public override bool IsFreeToMoveFrom(HiveBoard board, HiveSpace originalSpace)
		{
			// The Grasshopper has no freedom to move if it's trapped under another piece
			bool freeToMove = (IsCovered(originalSpace) == false) &&
				board.QueenHasBeenPlaced(originalSpace.GetTopOccupant().Owner);
			return freeToMove;
		}

		/// <summary>
		/// The grasshopper is free to move to any destination unless that space exists and
		/// currently has a piece on it. Pieces around the path do not hinder its jump.
		/// </summary>
		public override bool IsFreeToMoveTo(HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination)
		{
			bool freeToMove = true;
			// A coordinate with no stored space counts as empty, so landing spots just past the
			// board's edge are allowed.
			if (board.SpaceExists(destination))
			{
				if (!board.GetSpace(destination).IsEmpty())
				{
					freeToMove = false;
				}
			}
			return freeToMove;
		}
	}//end GrasshopperBug class
}
