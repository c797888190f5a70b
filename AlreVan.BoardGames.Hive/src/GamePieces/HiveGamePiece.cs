using System;
using System.Collections.Generic;
using System.Xml;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.GamePieces {
	public abstract class HiveGamePiece<TGamePiece> : GamePiece<TGamePiece, HivePlayerArmyType, HiveBoard, HiveSpace, BoardCoord2D>, IHiveGamePiece
		where TGamePiece : HiveGamePiece<TGamePiece>, IFactoryCreatable<TGamePiece>, IHiveGamePiece, new() {

		public virtual HiveGamePieceType PieceType { get { return HiveGamePieceType.HiveGamePiece; } }
		public int Level { get { return Space.GetLevelOf(this); } }

		[Obsolete]
		public HiveGamePiece() { }

		public virtual void PlayMovementSound() {
			Sound.PlayDirect(HiveSound.EffectSlidePiece);
		}

		#region Laying down the axioms

		public override void writeXml(XmlWriter writer) {
			writer.WriteStartElement(PieceType.ToString());
			writer.WriteStartElement("Owner");
			writer.WriteValue(Convert.ToString(Owner));
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		// Maintains "one hive rule" by not allowing a piece to move if that piece 
		// is an articulation point in the hive.
		public bool ObeysOneHiveRule(HiveBoard board, HiveSpace originalSpace) {
			bool obeysRule = true;
			bool previousIsEmpty;
			if (originalSpace.Occupants.Count == 1) {
				int numEmptyOccupiedChanges = 0;

				// The scan starts from the state of the space above, so that counting transitions
				// around the ring handles the wrap-around. For example, the pattern occupied,
				// empty, occupied, empty gives at least 3 transitions, which means the neighbours
				// form two or more runs.
				previousIsEmpty = !board.SpaceExists(originalSpace.Above()) || board.GetSpace(originalSpace.Above()).IsEmpty();
				BList<HiveSpace> spacesInAllDirections = Factory<BList<HiveSpace>>.Create(HexSpace.NumDirections);
				originalSpace.GetContiguousAdjacentSpaces(board, spacesInAllDirections);
				BList<BoardCoord2D> occupiedNeighbors = Factory<BList<BoardCoord2D>>.Create(HexSpace.NumDirections);

				foreach (HiveSpace space in spacesInAllDirections) {
					bool neighborIsEmpty = space == null || space.IsEmpty();
					if (neighborIsEmpty != previousIsEmpty) {
						numEmptyOccupiedChanges++;
						previousIsEmpty = neighborIsEmpty;
					}

					if (!neighborIsEmpty) {
						occupiedNeighbors.Add(space.Coord);
					}
				}
				spacesInAllDirections.Dispose();


				// Fewer than 3 transitions means all occupied neighbours form one arc, which stays
				// joined without this piece, so the graph search is skipped.
				if (numEmptyOccupiedChanges >= 3) {
					BoardCoord2D startCoord = occupiedNeighbors.First();


					BList<BoardCoord2D> allCoordsConnectedToStart = Factory<BList<BoardCoord2D>>.Create(board.SpacesCount);
					// The search starts from one neighbour, excludes this piece's own space, and
					// requires every occupied neighbour to be reached.
					HiveBoardTraverser.GetAllCoordsConnected(board, startCoord, originalSpace.Coord, allCoordsConnectedToStart);

					foreach (BoardCoord2D occupiedNeighbor in occupiedNeighbors) {
						if (!allCoordsConnectedToStart.Contains(occupiedNeighbor)) {
							obeysRule = false;
							break;
						}
					}

					allCoordsConnectedToStart.Dispose();
				}
				occupiedNeighbors.Dispose();
			}
			return obeysRule;
		}

		// Given distance, any Hive game piece is free to move from one space to another, provided:
		// 0. The Queen has already been placed
		// 1. There are "at least 2 spaces adjacent to both the starting and ending spaces"
		// (for a Queen, Spider, or Ant, no other rules)
		// 2. This move does not break the one-hive rule.
		// (these restrictions help satisfy the higher goal of "The two most fundamental rules of Hive are:
		// 1.   Once places, a piece may never be removed from the Hive
		// 2.   The Hive always has to be connected, i.e., all pieces have to be physically connected with each other (groundbound pieces must at least have a common edge, while a beetle on top acts as the tie connecting the two)" http://www.boardgamegeek.com/thread/167417/the-role-of-freedom-of-movement
		// http://www.boardgamegeek.com/filepage/20325/hive-rulebook-10
		// 
		// First, let's deal with the what Beetles do NOT need to worry about, but others do.

		// Does not check for queen placement
		public virtual bool IsFreeToMoveFrom(HiveBoard board, HiveSpace originalSpace) {
			// For most pieces, they need to be free to move
			bool retVal = false;
			// A covered piece cannot move. This also requires its owner's queen to be on the
			// board.
			if (!IsCovered(originalSpace)
				&& board.QueenHasBeenPlaced(originalSpace.GetTopOccupant().Owner)) {

				int maxEmptySpacesInARow = GetMaxContiguousEmptySpacesAroundSpace(board, originalSpace, null);
				// Sliding out needs a gap of at least two adjacent empty neighbours in a row
				// around the ring.
				retVal = maxEmptySpacesInARow >= 2;
			}

			return retVal;
		}

		/// <param name="originalSpace">The coords to move this piece FROM (assumes this piece is there)</param>
		/// <param name="destination">The coords to move this piece TO</param>
		/// <returns>If either of the following two rules are false, them return false. Otherwise return true.
		/// 
		/// Regarding the definition of "gate:"
		/// "Two adjacent hexes are considered "connected" when a piece can crawl or fly from one to the other without moving through a "gate" between two non-connected hexes, each of which has another occupied hex adjacent." http://www.boardgamegeek.com/filepage/20325/hive-rulebook-10</returns>
		public virtual bool IsFreeToMoveTo(HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination) {
			return IsFreeToMoveTo(board, originalSpace, destination, 1);
		}
		// RULE CHECKER, for IsFreeToMoveTo
		protected bool IsFreeToMoveTo(HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination, int levelToExamine) {
			return HiveGamePiece.IsFreeToMoveTo_Static(board, originalSpace, destination, levelToExamine);
		}


		//  The point "The Hive always has to be connected.". Apparently this also has to do with traversability.

		// Gets the maximum number of contiguous empty spaces around our space
		protected int GetMaxContiguousEmptySpacesAroundSpace(HiveBoard board, HiveSpace space, BoardCoord2D coordsToIgnore) {
			int retVal = 0;
			int currContigCount = 0;
			int numSpacesSupposedToWrapAround = 0;
			bool isFirstSpaceTrulyEmpty = false;
			IReadOnlyList<BoardCoord2D> adjacentCoords = space.GetContiguousAdjacentCoords();
			for (int i = 0; i < adjacentCoords.Count; i++) {
				BoardCoord2D adjacentCoord = adjacentCoords[i];
				HiveSpace adjSpace = adjacentCoord.Equals(null) ? null : board.GetSpace(adjacentCoord);
				bool spaceIsEmpty = adjSpace == null || adjSpace.IsEmpty() || adjacentCoord == coordsToIgnore;

				// handle contiguous spaces
				if (!spaceIsEmpty) {
					currContigCount = 0;
					// Once an occupied neighbour has been seen, leading empties are no longer
					// added to the wrap count.
					isFirstSpaceTrulyEmpty = true;
				} else {
					currContigCount++;
					retVal = Math.Max(currContigCount, retVal);

					if (!isFirstSpaceTrulyEmpty) {
						numSpacesSupposedToWrapAround++;
					}
				}
			}
			// The end run is joined to the start run only if some neighbour was occupied. With all
			// six empty the count stays 6 rather than being doubled.
			if (currContigCount != 0 && currContigCount != adjacentCoords.Count) {
				currContigCount += numSpacesSupposedToWrapAround;
				retVal = Math.Max(currContigCount, retVal);
			}
			return retVal;
		}

		public static void TestMaxContiguousEmptyInARow() {

			// use this in both cases
			BoardCoord2D center = BoardCoord2D.Get(1, 1);

			// when there are no spaces
			Ant ant = Factory<Ant>.Create(HivePlayerArmyType.Black);
			HiveBoard board = Factory<HiveBoard>.Create();
			int nothingRetVal = ant.GetMaxContiguousEmptySpacesAroundSpace(board, Factory<HiveSpace>.Create(BoardCoord2D.Get(3, 3)), null);
			board.Dispose();

			// if we change the spaces surrounding a hex space
			HiveBoard board2 = Factory<HiveBoard>.Create();
			HiveGamePiece.BuildBoardAroundCenter(
				center,
				new HexDirection[] {
					HexDirection.Northwest,
					HexDirection.North,
					HexDirection.Northeast,
					HexDirection.Southeast,
					HexDirection.South,
					HexDirection.Southwest
				},
				board2);
			int fullerBestRetVal = ant.GetMaxContiguousEmptySpacesAroundSpace(board2, Factory<HiveSpace>.Create(center), null);
			board2.Dispose();

			ant.Dispose();
		}


		// http://www.hivegame.com/download/rules.pdf
		// Here are examples of this rule:
		// 
		// ~~~~~~~~~
		// 				bx.	not valid
		// 				xxx
		// ~~~~~~~~~
		// 				Bx.	not valid
		// 				xxx
		// ~~~~~~~~~
		// 				b.	valid
		// 				xxx
		// 
		// 				springs up
		// 				from the ground
		// 
		// =========
		// 				bx.	invalid
		// 				..x
		// 				bx.
		// ~~~~~~~~~
		// 				bxB	valid, however
		// 				..x
		// 				bx.
		// ~~~~~~~~~
		// 				bxB	not valid
		// 				..x	
		// 				BBx
		// ~~~~~~~~~
		// 				bxB	in fact, only one valid place
		// 				..x	for this piece (both directions down)
		// 				bxb
		// 
		// =========
		// 
		// 
		// MORE RECENT BGG REPLIES...
		// http://boardgamegeek.com/thread/164154/board-slide-swap-ruling
		// http://boardgamegeek.com/thread/170392/not-understanding-how-sliding-works
		// Both threads are agreeing that you need to have two gates... the board must be solidly surround by a piece.
		// Overview discussing what you need to show: (1) If you have a free edge, you can move (2) (why you can move) (3) [unknown connectivity]
		public virtual bool IsValidPlacement(HiveBoard board, HiveGameSettings gameSettings, BoardCoord2D destination) {
			bool retVal = true;

			// With one piece on the board, the second piece only has to touch it. Neighbour colour
			// is ignored here.
			if (board.NumPieces == 1) {
				int surroundingPiecesCount = 0;
				foreach (HexDirection direction in HexSpace.GetAllSurroundingDirections()) {
					BoardCoord2D possiblePlacementOfSecond = HexSpace.CoordsInDirection(destination, direction);
					HiveSpace possiblePlacementsNeighbor = board.GetSpace(possiblePlacementOfSecond);
					if (possiblePlacementsNeighbor != null && possiblePlacementsNeighbor.NumOccupants > 0) {
						surroundingPiecesCount++;
					}
				}

				if (surroundingPiecesCount == 0) {
					retVal = false;
				}
			} else if (board.NumPieces >= 2) {

				// 1. This game piece cannot be placed against an opponent.
				int teammateCount = 0;
				foreach (HexDirection direction in HexSpace.GetAllSurroundingDirections()) {
					BoardCoord2D possibleNeighborCoord = HexSpace.CoordsInDirection(destination, direction);
					HiveSpace possibleNeighbor = board.GetSpace(possibleNeighborCoord);
					if (possibleNeighbor != null && possibleNeighbor.NumOccupants > 0) {
						IHiveGamePiece neighborPiece = possibleNeighbor.GetTopOccupant();
						if (neighborPiece.Owner == Owner) {
							teammateCount++;
						} else {
							retVal = false;
							break;
						}
					}
				}

				// 2. This game piece must be placed against at least one other piece on the board.
				if (teammateCount <= 0) {
					retVal = false;
				}
			}

			return retVal;
		}

		public void GetValidPlacements(HiveBoard hiveBoard, HiveGameSettings gameSettings, BList<BoardCoord2D> validPlacements) {
			int numPieces = hiveBoard.NumPieces;
			// Holds the candidates. The capacity is a size hint of at least 6, or 5 new neighbours
			// per piece.
			BList<BoardCoord2D> possiblePlacements = Factory<BList<BoardCoord2D>>.Create(Math.Max(6, numPieces * (HexSpace.NumDirections - 1)));

			if (numPieces > 0) {

				foreach (KeyValuePair<BoardCoord2D, HiveSpace> kvp in hiveBoard.SpacesDict) {
					// Candidates come only from spaces topped by this piece's owner, except while
					// the board has at most one piece. IsValidPlacement then filters them again.
					if (kvp.Value != null && !kvp.Value.IsEmpty()
						&& (numPieces <= 1 || kvp.Value.GetTopOccupant().Owner == Owner)) {

						// for each space, make sure all it's adjacent spaces are empty, and if so,
						// pop them in the possiblePlacements array list
						for (int i = 0; i < kvp.Value.AdjacentCoords.Count; i++) {
							BoardCoord2D spaceCoord = kvp.Value.AdjacentCoords[i];
							HiveSpace space = hiveBoard.GetSpace(spaceCoord);

							// placing it empty
							if (space == null || space.IsEmpty()) {

								// but don't place in duplicate spots
								if (!possiblePlacements.Contains(spaceCoord)) {
									possiblePlacements.Add(spaceCoord);
								}
							}
						}
					}
				}

			} else {
				// On an empty board the only candidate is the default starting coordinate, and
				// IsValidPlacement accepts it because its checks need at least one piece.
				possiblePlacements.Add(HiveController.DEFAULT_STARTING_COORDS);
			}

			foreach (BoardCoord2D possiblePlacement in possiblePlacements) {
				if (IsValidPlacement(hiveBoard, gameSettings, possiblePlacement)) {
					validPlacements.Add(possiblePlacement);
				}
			}
			possiblePlacements.Dispose();
		}

		public virtual bool HasAtLeastOneMove(HiveBoard board, HiveSpace boardSpace, HivePlayerArmyType playerWhoseTurnItIs) {
			MovementRestriction debug_movRestr_unused;
			IReadOnlyList<BoardCoord2D> validMoves = GetValidMoves(board, boardSpace, playerWhoseTurnItIs, out debug_movRestr_unused);
			return validMoves.Count > 0;
		}

		// a little helper file
		public bool IsCovered(HiveSpace spaceWhereThisPieceIs) {
			// Compares IDs against the top occupant, so the piece is assumed to be in this space.
			return spaceWhereThisPieceIs.GetTopOccupant().ID != ID;
		}
		#endregion

		private static Dictionary<HivePlayerArmyType, Dictionary<int, string>> toStrings;

		static HiveGamePiece() {
			// Strings are built once per army and piece type so ToString does no allocation. Every
			// piece type of both armies is filled in.
			toStrings = new Dictionary<HivePlayerArmyType, Dictionary<int, string>>(2);

			foreach (HivePlayerArmyType armyType in new HivePlayerArmyType[] { HivePlayerArmyType.White, HivePlayerArmyType.Black }) {
				toStrings[armyType] = new Dictionary<int, string>(5);
				foreach (HiveGamePieceType pieceType in Enum.GetValues(typeof(HiveGamePieceType))) {
					toStrings[armyType][(int)pieceType] = "HiveGamePiece{owner=" + armyType + ", type=" + pieceType + "}";
				}
			}
		}

		public override string ToString() {
			return toStrings[Owner][(int)PieceType];
		}

		// explicit interface
		HiveSpace IHiveGamePiece.Space { get { return Space; } }
		HivePlayerArmyType IHiveGamePiece.Owner { get { return Owner; } set { Owner = value; } }
		void IHiveGamePiece.SetOwner(HivePlayerArmyType owner) { SetOwner(owner); }
	}
}
