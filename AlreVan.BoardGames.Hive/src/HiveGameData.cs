/*
 * Holds the Hive game state on top of the shared board-game data: the selected piece with its
 * change event, a list of board-position strings for counting repeated positions, and a stack of
 * repeat counts kept for undo. Position strings are built from per-space strings that are sorted
 * before joining, so the order of the board's dictionary never changes the result. Static helpers
 * count repeats in a list, a string dictionary or a hash-code dictionary, and each returns how
 * often the position was seen before this store. A 10x10 character grid gives a compact board
 * encoding, and GetEndgamePieces collects the pieces around surrounded queens. PositionHistory
 * stays null until NewGame runs, so NewGame has to come before StoreCurrentPositionInHistory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlreVan.GameCommon;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.Views;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive
{
	public class HiveGameData : BoardGameGameData<HiveGameSettings,HivePlayerData,HiveBoard>
	{
		public const int HASH_ROWS = 10;
		public const int HASH_COLS = 10;

		public event EventHandler<SelectedPieceChangedEventArgs> SelectedPieceChanged;

		/// <summary>
		/// Scratch buffers shared by every instance and refilled on each GetBoardPositionAsString
		/// call; only the returned string outlives the call.
		/// </summary>
		static List<string> _spaceStrings = new List<string>();
		static StringBuilder spaceStringBuilder = new StringBuilder();

		private IHiveGamePiece _selectedPiece;
		public IHiveGamePiece SelectedPiece
		{
			get { return _selectedPiece;}
			set
			{
				// The args are built before the field is overwritten so they carry the old and the
				// new piece, and the event is raised after the assignment so handlers reading
				// SelectedPiece see the new value; nothing is raised when the value is unchanged
				// or no handler is attached.
				if(_selectedPiece != value)
				{
					SelectedPieceChangedEventArgs arg = null;
					if (SelectedPieceChanged != null)
						arg = new SelectedPieceChangedEventArgs(_selectedPiece, value);
					_selectedPiece = value;
					if (arg != null)
						SelectedPieceChanged(this, arg);
				}
			}
		}

		public List<string> PositionHistory;

		/// <summary>
		/// NumRepeatedPositions as it was before each ply in PlyHistory, so an undo can restore it.
		/// </summary>
		public Stack<int> NumRepeatedPositionsBeforePly = new Stack<int>();

		public HiveGameData()
		{ }

		public override void NewGame()
		{
			base.NewGame();
			IsPaused = false;
            GameOutcome = null;
			ClearPlayers();
			// The list is reused across games when it exists, so earlier positions are dropped
			// rather than carried into the new game.
			if (PositionHistory == null)
				PositionHistory = new List<string>();
			else
				PositionHistory.Clear();
			NumRepeatedPositionsBeforePly.Clear();

            NumRepeatedPositions = 0;
		}

		public int NumRepeatedPositions { get; set; }

		public void StoreCurrentPositionInHistory()
		{
			string CurrentPosition = GetCurrentBoardPositionAsString();
            // The result counts only earlier identical positions, so the third occurrence of a
            // board gives 2.
            NumRepeatedPositions = StoreCurrentPositionInHistoryAndGetNumRepeats(CurrentPosition, PositionHistory);
		}

		public static int StoreCurrentPositionInHistoryAndGetNumRepeats(string currentPositionString, List<string> positionHistory) 
		{
			int NumRepeats = 0;
			// Contains skips the counting scan for a new position; for example, history [a, b, a]
			// with current a counts 2, then the list becomes [a, b, a, a].
			if (positionHistory.Contains(currentPositionString))
			{
				foreach (string positionString in positionHistory)
				{
					if(positionString.Equals(currentPositionString))
						NumRepeats++;
				}
			}

			//add position after calculating numRepeats
			positionHistory.Add(currentPositionString);
			return NumRepeats;
		}

		/// <summary>
		/// Each dictionary value is the number of times its position was stored, and the count from
		/// before this store is returned: the first store sets 1 and returns 0, the second returns
		/// 1 and sets 2.
		/// </summary>
		public static int StoreCurrentPositionInHistoryAndGetNumRepeats(string currentPositionString, Dictionary<string, int> positionHistory) 
		{
			int numRepeats = 0;
			if (positionHistory.ContainsKey(currentPositionString))
			{
				numRepeats = positionHistory[currentPositionString];
				positionHistory[currentPositionString] = positionHistory[currentPositionString] + 1;
			}
			else
				positionHistory[currentPositionString] = 1;

			return numRepeats;
		}

		/// <summary>
		/// Works on hash codes alone, so two different boards whose codes are equal are counted as
		/// repeats of each other.
		/// </summary>
		public static int StorePositionHashInHistoryAndGetNumRepeats(int hashBoardHashCode, Dictionary<int, int> positionHistoryUsingHashBoards) 
		{
			int numRepeats = 0;
			if (positionHistoryUsingHashBoards.ContainsKey(hashBoardHashCode))
			{
				numRepeats = positionHistoryUsingHashBoards[hashBoardHashCode];
				positionHistoryUsingHashBoards[hashBoardHashCode] = positionHistoryUsingHashBoards[hashBoardHashCode] + 1;
			}
			else
				positionHistoryUsingHashBoards[hashBoardHashCode] = 1;

			return numRepeats;
		}

		public string GetCurrentBoardPositionAsString()
		{
			return GetBoardPositionAsString(Board);
		}

		//sorts by (Y * 10) + X
		//_ is empty space
		//A is ant
		//B is beetle
		//G is grasshopper
		//S is spider
		//Q is queen
		public static void GetBoardPositionHashBoard(HiveBoard board, BList<char> hashBoard)
        {
            // Cells are appended, so the indexes written below land in the first 100 entries; the
            // grid is only the newly added cells when hashBoard starts empty.
            for (int i = 0; i < HASH_ROWS * HASH_COLS; i++)
                hashBoard.Add('_');

			foreach (KeyValuePair<BoardCoord2D, HiveSpace> pair in board.SpacesDict)
			{
                var space = pair.Value;
				if(space.NumOccupants > 0)
				{
					//current symbol
					char symbol;
                    // Only the bottom piece's type is encoded; the owner and the pieces stacked
                    // above it are not.
                    var bottomPiece = space.GetBottomOccupant() as IHiveGamePiece;
					switch(bottomPiece.PieceType)
					{
						case HiveGamePieceType.Ant:
							symbol = 'A';
							break;
						case HiveGamePieceType.Beetle:
							symbol = 'B';
							break;
						case HiveGamePieceType.Grasshopper:
							symbol = 'G';
							break;
						case HiveGamePieceType.Spider:
							symbol = 'S';
							break;
                        case HiveGamePieceType.Pillbug:
                            symbol = 'P';
                            break;
						// Every type not listed above, the queen included, maps to 'Q'.
						default:
							symbol = 'Q';
							break;
					}
					// Each extra occupant shifts the symbol by 26, so an ant stack of three gives
					// 65 + 2 * 26 = 117, which is 'u'.
					if (space.NumOccupants > 1)
                        symbol = (char)((space.NumOccupants - 1) * 26 + symbol);

					// The cell index is Y.Mod(10) * 10 + X.Mod(10), so if those give 3 and 2 the
					// cell is 32, and coordinates that map to the same pair share one cell.
					hashBoard[space.Coord.Y.Mod(HASH_ROWS) * HASH_COLS + space.Coord.X.Mod(HASH_COLS)] = symbol;
				}
			}
		}

		/// <summary>
		/// Each occupied space becomes its coordinate followed by each occupant in Occupants order,
		/// separated by spaces; the space strings are sorted and joined with "|".
		/// </summary>
		public static string GetBoardPositionAsString(HiveBoard board)
		{
			_spaceStrings.Clear();
            spaceStringBuilder.Length = 0;
			foreach (KeyValuePair<BoardCoord2D, HiveSpace> pair in board.SpacesDict)
			{
                var space = pair.Value;
				if(space.NumOccupants > 0)
				{
					spaceStringBuilder.Append(space.Coord.ToString());
					for(int i = 0; i < space.Occupants.Count; i++)
					{
                        var occupant = (IHiveGamePiece)space.Occupants[i];
						spaceStringBuilder.Append(" ").Append(occupant.ToString());
					}
					_spaceStrings.Add(spaceStringBuilder.ToString());
                    // The builder is emptied so the next space starts a new string.
                    spaceStringBuilder.Length = 0;
				}
			}
			_spaceStrings.Sort();
			return string.Join("|", _spaceStrings.ToArray());
		}

		public void SetBoard(HiveBoard board)
		{
			Board = board;
		}

        /// <summary>
        /// Adds to piecesOfInterest without clearing it, and adds nothing unless the game is over
        /// and at least one queen is on the board.
        /// </summary>
        public void GetEndgamePieces(bool includeQueens, BSet<IHiveGamePiece> piecesOfInterest)
        {
            if (IsGameOver)
            {
                bool whiteQueenSurrounded = false, blackQueenSurrounded = false;
                if (Board.QueenHasBeenPlaced(HivePlayerArmyType.White) || Board.QueenHasBeenPlaced(HivePlayerArmyType.Black))
                {
                    BoardCoord2D whiteQueenCoord = null, blackQueenCoord = null;
                    IHiveGamePiece whiteQueen = null, blackQueen = null;
                    foreach (var pair in Board.SpacesDict)
                    {
                        var space = pair.Value;
                        // Every occupant is scanned, not just the top one, so a queen covered by a
                        // beetle is still found; if a colour had more than one queen, the last one
                        // seen would be kept.
                        for (int i = 0; i < space.Occupants.Count; i++)
                        {
                            var occ = (IHiveGamePiece)space.Occupants[i];
                            if (occ.PieceType == HiveGamePieceType.Queen)
                            {
                                // Any owner other than White is treated as Black here.
                                if (occ.Owner == HivePlayerArmyType.White)
                                {
                                    whiteQueenCoord = space.Coord;
                                    whiteQueen = occ;
                                }
                                else
                                {
                                    blackQueenCoord = space.Coord;
                                    blackQueen = occ;
                                }
                            }
                        }
                    }
                    whiteQueenSurrounded = whiteQueenCoord != null && Board.CoordsAreSurrounded(whiteQueenCoord);
                    blackQueenSurrounded = blackQueenCoord != null && Board.CoordsAreSurrounded(blackQueenCoord);

                    // The pooled coordinate set is released when the using block ends.
                    using (var piecesAndSurroundingCoordsOfInterest = Factory<BSet<BoardCoord2D>>.Create())
                    {
                        if (whiteQueenSurrounded)
                        {
                            piecesAndSurroundingCoordsOfInterest.AddRange(HexSpace.GetAllSurroundingCoordinates(whiteQueenCoord));
                            if (whiteQueen != null && includeQueens)
                                piecesOfInterest.Add(whiteQueen);
                        }
                        if (blackQueenSurrounded)
                        {
                            piecesAndSurroundingCoordsOfInterest.AddRange(HexSpace.GetAllSurroundingCoordinates(blackQueenCoord));
                            if (blackQueen != null && includeQueens)
                                piecesOfInterest.Add(blackQueen);
                        }

                        for (int i = 0; i < piecesAndSurroundingCoordsOfInterest.Count; i++)
                        {
                            var spaceOfInterest = piecesAndSurroundingCoordsOfInterest[i];
                            // The top occupant is the visible piece, so a beetle sitting on a
                            // neighbouring space is collected rather than the piece beneath it.
                            var pieceOnSpace = Board.GetSpace(spaceOfInterest).GetTopOccupant();
                            if(pieceOnSpace != null)
                                piecesOfInterest.Add(pieceOnSpace);
                        }
                    }
                }
            }
        }
	}
}
