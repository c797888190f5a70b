/*
 * Keeps one Hive player's tray of unplaced tiles, keyed by the int value of each piece type, plus
 * the flags the turn logic reads: whether the Queen is down, whether the tray ran out, and whether
 * the last move was an automatic pass. ConfigurePieces, or Reset, which calls it without settings,
 * fills the tray. RemoveTileFromAvailableTiles and RestoreTileToAvailableTiles move tiles out and
 * back, raising PieceRemoved and PieceAdded and keeping the Queen flag in step. CycleSelected
 * walks the HUD highlight over the types still in the tray and forces the Queen when
 * NextPlacementMustBeQueen says so.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;


namespace AlreVan.BoardGames.Hive
{
    public class HivePlayerData : BoardGamePlayerData<HivePlayerData, HivePlayerArmyType>, IRemotePlayerData
    {
        #region events
        public event EventHandler<SelectedStackEventArgs> SelectedStackChanged;
        public event EventHandler<PieceEventArgs> PieceAdded;
        public event EventHandler<PieceEventArgs> PieceRemoved;
        #endregion

        #region properties
        public NetworkGamer NetworkGamer { get; set; }
        /// <summary>
        /// Each set holds the unplaced tile objects of one type under the key
        /// (int)HiveGamePieceType; a type that was never configured has no entry at all.
        /// </summary>
        public Dictionary<int, BSet<IHiveGamePiece>> TilesForPlacement { get; private set; } = new Dictionary<int, BSet<IHiveGamePiece>>();
        /// <summary>
        /// Set to true only by CycleSelected when no type is selectable; Reset clears it, but
        /// ConfigurePieces does not.
        /// </summary>
        public bool OutOfTiles { get; private set; }
		public bool QueenHasBeenPlaced { get; private set; }

        public bool LastMoveWasAutomaticallyPassed { get; set; }

        public HiveGamePieceType CurrentlyHoveredStack
        {
            get
            {
                return _currentlyHoveredStack;
            }
            set
            {
                if (_currentlyHoveredStack != value)
                {
                    Sound.PlayDirect(HiveSound.Navigate);
                    // The args are built before the field changes so OldStack holds the previous
                    // value; they are skipped when nobody listens, though the Navigate sound still
                    // plays.
                    SelectedStackEventArgs args = null;
                    if (SelectedStackChanged != null)
                    {
                        args = new SelectedStackEventArgs(_currentlyHoveredStack, value);
                    }
                    _currentlyHoveredStack = value;
                    if (args != null)
                    {
                        SelectedStackChanged.Invoke(this, args);
                    }
                }
            }
        }
        #endregion

        #region fields
        /// <summary>
        /// Kept up to date by the remove and restore methods; NextPlacementMustBeQueen recounts the
        /// sets instead of reading it.
        /// </summary>
        protected int _tilesLeft;
        /// <summary>
        /// Tray total right after ConfigurePieces, the baseline for counting how many tiles have
        /// been placed.
        /// </summary>
        protected int _numTilesAtStart;
        private HiveGamePieceType _currentlyHoveredStack;
        /// <summary>
        /// Created once by CycleSelected and refilled on each call.
        /// </summary>
        private BList<HiveGamePieceType> selectableTiles;
        #endregion

        #region new methods
        public override void Initialize()
        {
			LastMoveWasAutomaticallyPassed = false;
        }

        /// <summary>
        /// The tray is rebuilt piece by piece through HiveGamePiece.CreatePiece from each piece's
        /// type and owner, rather than adding the source objects to Dest's sets. The hovered stack
        /// is not carried over.
        /// </summary>
        public override void CopyTo(HivePlayerData Dest)
        {
            foreach (KeyValuePair<int, BSet<IHiveGamePiece>> kvp in TilesForPlacement)
            {
                Dest.TilesForPlacement[kvp.Key] = Factory<BSet<IHiveGamePiece>>.Create();
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    IHiveGamePiece piece = kvp.Value[i];
                    Dest.TilesForPlacement[kvp.Key].Add(HiveGamePiece.CreatePiece(piece.PieceType, piece.Owner));
                }
            }

            Dest.CopyPlayerArmyType(PlayerArmyType);
            Dest.TurnMode = TurnMode;
            Dest.IsDeterminingMove = IsDeterminingMove;

            Dest._numTilesAtStart = _numTilesAtStart;
            Dest._tilesLeft = _tilesLeft;
            Dest.QueenHasBeenPlaced = QueenHasBeenPlaced;
            Dest.OutOfTiles = OutOfTiles;
			Dest.LastMoveWasAutomaticallyPassed = LastMoveWasAutomaticallyPassed;
        }

        /// <summary>
        /// Disposes every tray piece and set, then releases this instance to the Factory pool, so
        /// it must not be used after this call.
        /// </summary>
        public override void Dispose()
        {
            foreach (KeyValuePair<int, BSet<IHiveGamePiece>> kvp in TilesForPlacement)
            {
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    IHiveGamePiece piece = kvp.Value[i];
                    piece.Dispose();
                }
                kvp.Value.Dispose();
            }
            TilesForPlacement.Clear();

            Factory<HivePlayerData>.Release(this);
        }

        /// <summary>
        /// Sets up the tiles for placement and resets flags.
        /// </summary>
        public void Reset()
        {
            // Null settings means only the base tray is built (Ant, Beetle, Grasshopper, Queen,
            // Spider: 11 tiles), so expansion pieces are not included.
            ConfigurePieces(null);
            QueenHasBeenPlaced = false;
            OutOfTiles = false;
            LastMoveWasAutomaticallyPassed = false;
        }

        /// <summary>
        /// Sets up the tiles for placement.
        /// </summary>
        public void ConfigurePieces(HiveGameSettings gameSettings)
        {
			// Pieces and sets from an earlier configuration are disposed before the dictionary is
			// cleared, so repeat calls release the old tray before building a new one.
			foreach (BSet<IHiveGamePiece> tiles in TilesForPlacement.Values)
			{
				for (int i = 0; i < tiles.Count; ++i)
				{
					IHiveGamePiece tile = tiles[i];
					tile.Dispose();
				}
				tiles.Dispose();
			}
			TilesForPlacement.Clear();

            // Base tray: 3 Ants, 2 Beetles, 3 Grasshoppers, 1 Queen and 2 Spiders, each created
            // for PlayerArmyType.
            TilesForPlacement[(int)HiveGamePieceType.Ant] = Factory<BSet<IHiveGamePiece>>.Create(3);
            TilesForPlacement[(int)HiveGamePieceType.Ant].Add(Factory<Ant>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Ant].Add(Factory<Ant>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Ant].Add(Factory<Ant>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Beetle] = Factory<BSet<IHiveGamePiece>>.Create(2);
            TilesForPlacement[(int)HiveGamePieceType.Beetle].Add(Factory<Beetle>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Beetle].Add(Factory<Beetle>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Grasshopper] = Factory<BSet<IHiveGamePiece>>.Create(3);
            TilesForPlacement[(int)HiveGamePieceType.Grasshopper].Add(Factory<Grasshopper>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Grasshopper].Add(Factory<Grasshopper>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Grasshopper].Add(Factory<Grasshopper>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Queen] = Factory<BSet<IHiveGamePiece>>.Create(1);
            TilesForPlacement[(int)HiveGamePieceType.Queen].Add(Factory<Queen>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Spider] = Factory<BSet<IHiveGamePiece>>.Create(2);
            TilesForPlacement[(int)HiveGamePieceType.Spider].Add(Factory<Spider>.Create(PlayerArmyType));
            TilesForPlacement[(int)HiveGamePieceType.Spider].Add(Factory<Spider>.Create(PlayerArmyType));
            if (gameSettings != null && gameSettings.PillbugEnabled)
            {
				TilesForPlacement[(int)HiveGamePieceType.Pillbug] = Factory<BSet<IHiveGamePiece>>.Create(1);
				TilesForPlacement[(int)HiveGamePieceType.Pillbug].Add(Factory<Pillbug>.Create(PlayerArmyType));
            }
			if (gameSettings != null && gameSettings.MosquitoEnabled)
			{
				TilesForPlacement[(int)HiveGamePieceType.Mosquito] = Factory<BSet<IHiveGamePiece>>.Create(1);
			}
			if (gameSettings != null && gameSettings.LadybugEnabled)
			{
				TilesForPlacement[(int)HiveGamePieceType.Ladybug] = Factory<BSet<IHiveGamePiece>>.Create(1);
			}
	
			// The start total is the sum of the actual set sizes, e.g. 11 for the base tray or 12
			// with the Pillbug; _tilesLeft starts equal to it.
			_numTilesAtStart = 0;
			foreach (KeyValuePair<int, BSet<IHiveGamePiece>> kvp in TilesForPlacement)
			{
				_numTilesAtStart += kvp.Value.Count;
			}

			_tilesLeft = _numTilesAtStart;
		}

        /// <summary>
        /// Resets data when player swaps armies.
        /// </summary>
        public void HivePlayerData_OnArmyChanged(object sender, ArmyChangedEventArgs<HivePlayerArmyType> hivePlayerArmyType)
        {
            // Rebuilds the tray with PlayerArmyType as it is when the event fires; because Reset
            // passes no settings, only the base pieces come back.
            Reset();
        }

        /// <summary>
        /// Decrease CurrentlyHoveredStack to the next tile in the tray.
        /// </summary>
        public void CycleSelectedLeft()
        {
            Logger.log(LogLevel.Verbose, "Moving cursor of highlighted tile in the HUD to the left for " + PlayerArmyType);

            CycleSelected(-1);
        }

        /// <summary>
        /// Increase CurrentlyHoveredStack to the next tile in the tray.
        /// </summary>
        public void CycleSelectedRight()
        {
            Logger.log(LogLevel.Verbose, "Moving cursor of highlighted tile in the HUD to the right for " + PlayerArmyType);

            CycleSelected(1);
        }

        /// <summary>
        /// Change which tile tray in the HUD is highlighted.
        /// </summary>
        public void CycleSelected(int changeInIndex)
        {
            // Clearing matters because GetSelectableTileTypes only lists the tray when the list
            // starts empty.
            if (selectableTiles == null)
            {
                selectableTiles = Factory<BList<HiveGamePieceType>>.Create(5);
            }
            else
            {
                selectableTiles.Clear();
            }

            GetSelectableTileTypes(selectableTiles);

            // IndexOf gives -1 when the hovered type is no longer selectable, for example after
            // its last tile was placed.
            int indexOfNewHighlightedStack = selectableTiles.IndexOf(_currentlyHoveredStack);

            if (selectableTiles.Count == 0)
            {
                OutOfTiles = true;
            }
            else if (selectableTiles.Count == 1)
            {
                // With one choice the highlight is forced; CannotCycle only sounds for a real left
                // or right press with nowhere to go, not when the forced Queen is the only option.
                CurrentlyHoveredStack = selectableTiles[0];
                //Only play sound if they just pressed the arrow key (not on initial queen)
                if (changeInIndex != 0 && CurrentlyHoveredStack != HiveGamePieceType.Queen &&
                    !NextPlacementMustBeQueen())
                {
                    Sound.PlayDirect(HiveSound.CannotCycle);
                }
            }
            else
            {
                // E.g. index 2 of 3 types moved by +1 gives 3 Mod 3 = 0, wrapping to the first
                // type.
                indexOfNewHighlightedStack =
                    (indexOfNewHighlightedStack + changeInIndex).Mod(selectableTiles.Count);
                CurrentlyHoveredStack = selectableTiles[indexOfNewHighlightedStack];
            }
        }

        /// <summary>
        /// Get the tile types that are still in the player's tray.
        /// </summary>
        private void GetSelectableTileTypes(BList<HiveGamePieceType> selectableTiles)
        {
            // When the Queen is forced the list holds only the Queen, which also skips the fill
            // below, and the notice shows on every call while this holds.
            if (NextPlacementMustBeQueen())
            {
                selectableTiles.Add(HiveGamePieceType.Queen);

                MessageBoxUtil.Notify("You must place your Queen by your fourth turn.");
            }

            if (selectableTiles.Count == 0)
            {
                // Types come in the dictionary's enumeration order, and types whose set is empty
                // are skipped.
                foreach (KeyValuePair<int, BSet<IHiveGamePiece>> kvp in TilesForPlacement)
                {
                    if (kvp.Value.Count > 0)
                    {
                        selectableTiles.Add((HiveGamePieceType)kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Placed count is the start total minus the tiles now in the sets; the Queen becomes
        /// mandatory only when that count equals
        /// HiveController.MAX_ALLOWED_MOVES_BEFORE_PLACING_QUEEN exactly and the Queen is not down.
        /// </summary>
        public bool NextPlacementMustBeQueen()
        {
            bool nextPlacementMustBeQueen = false;
            // If queen is not down and this is the piece being placed on that player's 4th turn
            if (!QueenHasBeenPlaced)
            {
                int tilesLeft = 0;
                foreach (KeyValuePair<int, BSet<IHiveGamePiece>> kvp in TilesForPlacement)
                {
                    tilesLeft += kvp.Value.Count;
                }
                if (_numTilesAtStart - tilesLeft == HiveController.MAX_ALLOWED_MOVES_BEFORE_PLACING_QUEEN)
                {
                    nextPlacementMustBeQueen = true;
                }
            }
            return nextPlacementMustBeQueen;
        }

        /// <summary>
        /// Removes a tile from the SetupDialog as it has been placed.
        /// </summary>
        public void RemoveTileFromAvailableTiles(IHiveGamePiece pieceBeingPlaced)
        {
            // The dictionary indexer throws KeyNotFoundException if the piece's type has no tray
            // entry.
            BSet<IHiveGamePiece> pieceTypeTiles = TilesForPlacement[(int)pieceBeingPlaced.PieceType];

            // The count and PieceRemoved change only when this exact piece is in its set; the
            // event fires while the piece is still in the set.
            if (pieceTypeTiles.Contains(pieceBeingPlaced))
            {
                _tilesLeft--;
                if (PieceRemoved != null)
                {
                    PieceRemoved.Invoke(this, new PieceEventArgs(pieceBeingPlaced.PieceType));
                }
            }
            else
            {
                Logger.log(LogLevel.Error, "The player just placed a piece that wasn't in a stack of available tiles!");
            }

            pieceTypeTiles.Remove(pieceBeingPlaced);

            if (pieceBeingPlaced is Queen)
            {
                QueenHasBeenPlaced = true;
            }
        }

        /// <summary>
        /// Restores a tile to the SetupDialog as it has been removed.
        /// </summary>
        public void RestoreTileToAvailableTiles(IHiveGamePiece pieceBeingRestored)
        {
            // No membership check here: _tilesLeft rises and PieceAdded fires for any piece passed
            // in, before it is added to its set.
            BSet<IHiveGamePiece> pieceTypeTiles = TilesForPlacement[(int)pieceBeingRestored.PieceType];

            _tilesLeft++;
            if (PieceAdded != null)
            {
                PieceAdded.Invoke(this, new PieceEventArgs(pieceBeingRestored.PieceType));
            }

            pieceTypeTiles.Add(pieceBeingRestored);

            if (pieceBeingRestored is Queen)
            {
                // Putting the Queen back makes the forced-Queen rule in NextPlacementMustBeQueen
                // apply again.
                QueenHasBeenPlaced = false;
            }
        }

        public override string ToString()
        {
            // num TilesForPlacement shows how many piece types have a tray entry, not how many
            // tiles.
            return "HivePlayerData{\n" +
                "   PlayerArmyType: " + PlayerArmyType +
                "\n   QueenHasBeenPlaced: " + QueenHasBeenPlaced +
                "\n   TurnMode: " + TurnMode +
                "\n   OutOfTiles: " + OutOfTiles +
                "\n   num TilesForPlacement: " + TilesForPlacement.Values.Count +
                "\n   IsMyTurn: " + IsMyTurn +
            "\n}";
        }
        #endregion
    }
}
