using System;
using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// A board of spaces keyed by coordinate, with a cursor and a set of highlighted possible
	/// moves. Every change is announced through the IObservableBoard events.
	/// </summary>
	public abstract class Board<TBoard, TGamePiece, TSpace, TCoord, TCoordF> : IBoard, IBoard<TBoard>, IFactoryCreatable<TBoard>, IDisposable,
		IObservableBoard<TSpace, TGamePiece, TCoord, TCoordF>
		where TBoard : Board<TBoard, TGamePiece, TSpace, TCoord, TCoordF>, new()
		where TGamePiece : IGamePiece
		where TSpace : BoardSpace<TCoord, TSpace>, new()
		where TCoord : IBoardCoord
		where TCoordF : IBoardCoordF
	{
		protected Dictionary<TCoord, TSpace> spaces = new Dictionary<TCoord, TSpace>();
		protected Dictionary<TGamePiece, TCoord> pieces = new Dictionary<TGamePiece, TCoord>();

		/// <summary>
		/// The board's own copy of the last list given to SetPossibleMoves.
		/// </summary>
		private BList<TCoord> possibleMoves = new BList<TCoord>();
		private bool cursorEnabled;
		private TCoordF cursorCoordsF;

		/// <summary>
		/// Set while MovePiece goes through RemovePiece and AddPiece, so only PieceMoved is raised.
		/// </summary>
		private bool isMovingPiece;

		public event EventHandler<EventArgs> StateReset;
		public event EventHandler<PieceAddedEventArgs<TGamePiece>> PieceAdded;
		public event EventHandler<PieceRemovedEventArgs<TGamePiece>> PieceRemoved;
		public event EventHandler<CursorChangedEventArgs<TCoord, TCoordF>> CursorChanged;
		public event EventHandler<PieceMovedEventArgs<TCoord, TGamePiece>> PieceMoved;
		public event EventHandler<PieceChangedEventArgs<TCoord, TGamePiece>> PieceChanged;
		public event EventHandler<PossibleMovesChangedEventArgs<TCoord>> PossibleMovesChanged;

		public Dictionary<TCoord, TSpace> SpacesDict { get { return spaces; } }
		public int SpacesCount { get { return spaces.Count; } }
		public int NumPieces { get { return pieces.Count; } }
		public IEnumerable<TGamePiece> Pieces { get { return pieces.Keys; } }

		public abstract TCoord DefaultCursorCoords { get; }
		public abstract TCoordF ConvertCoordToF(TCoord Coord);
		public abstract TCoord ConvertCoordFromF(TCoordF Coord);

		#region Spaces and pieces

		/// <summary>
		/// Null when there is no space at Coord.
		/// </summary>
		public TSpace GetSpace(TCoord Coord)
		{
			TSpace space = null;
			if (Coord != null) {
				spaces.TryGetValue(Coord, out space);
			}
			return space;
		}

		public bool SpaceExists(TCoord Coord)
		{
			return GetSpace(Coord) != null;
		}

		protected void AddSpace(TSpace space)
		{
			spaces[space.Coord] = space;
		}

		protected void RemoveSpace(TSpace space)
		{
			spaces.Remove(space.Coord);
		}

		/// <summary>
		/// Puts the piece on top of the space at Coord. False when there is no such space or it
		/// refuses the piece.
		/// </summary>
		public virtual bool AddPiece(TCoord Coord, TGamePiece Piece)
		{
			TSpace space = GetSpace(Coord);
			if (space == null || !space.CanAddPiece(Piece)) {
				return false;
			}
			space.AddPiece(Piece);
			pieces[Piece] = Coord;
			if (!isMovingPiece && PieceAdded != null) {
				PieceAdded(this, new PieceAddedEventArgs<TGamePiece>(Piece));
			}
			return true;
		}

		public virtual bool RemovePiece(TCoord Coord, TGamePiece Piece)
		{
			TSpace space = GetSpace(Coord);
			if (space == null || !space.CanRemovePiece(Piece)) {
				return false;
			}
			space.RemovePiece(Piece);
			pieces.Remove(Piece);
			if (!isMovingPiece && PieceRemoved != null) {
				PieceRemoved(this, new PieceRemovedEventArgs<TGamePiece>(Piece));
			}
			return true;
		}

		/// <summary>
		/// PieceMoved is raised while the piece still stands on From, so a view can read the
		/// starting stack. A listener calls plyFinished when its animation ends; without listeners
		/// the board calls it once the move is made.
		/// </summary>
		public virtual void MovePiece(TCoord From, TGamePiece Piece, TCoord To, PlyFinishedCallback plyFinished)
		{
			EventHandler<PieceMovedEventArgs<TCoord, TGamePiece>> pieceMoved = PieceMoved;
			if (pieceMoved != null) {
				pieceMoved(this, new PieceMovedEventArgs<TCoord, TGamePiece>(Piece, From, To, plyFinished));
			}
			isMovingPiece = true;
			try {
				RemovePiece(From, Piece);
				AddPiece(To, Piece);
			} finally {
				isMovingPiece = false;
			}
			if (pieceMoved == null && plyFinished != null) {
				plyFinished();
			}
		}

		/// <summary>
		/// Takes every piece off the space at Coord, top first.
		/// </summary>
		public void ClearSpace(TCoord Coord)
		{
			TSpace space = GetSpace(Coord);
			while (space != null && !space.IsEmpty()) {
				RemovePiece(Coord, (TGamePiece)space.GetTopOccupant());
				space = GetSpace(Coord);
			}
		}

		/// <summary>
		/// Empties the board, hides the cursor and the possible moves, then raises StateReset.
		/// </summary>
		public virtual void Reset()
		{
			spaces.Clear();
			pieces.Clear();
			possibleMoves.Clear();
			cursorEnabled = false;
			CursorCoords = default(TCoord);
			cursorCoordsF = ConvertCoordToF(DefaultCursorCoords);
			if (StateReset != null) {
				StateReset(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Cursor and possible moves

		public bool CursorEnabled {
			get { return cursorEnabled; }
			set {
				if (cursorEnabled != value) {
					cursorEnabled = value;
					OnCursorChanged();
				}
			}
		}

		/// <summary>
		/// The cell under the cursor; null until the cursor is first placed.
		/// </summary>
		public TCoord CursorCoords { get; private set; }

		/// <summary>
		/// Setting the fractional position also moves CursorCoords to the cell under it.
		/// </summary>
		public TCoordF CursorCoordsF {
			get { return cursorCoordsF; }
			set {
				cursorCoordsF = value;
				CursorCoords = ConvertCoordFromF(value);
				OnCursorChanged();
			}
		}

		public void SetCursorLocation(TCoord Coord)
		{
			CursorCoords = Coord;
			cursorCoordsF = ConvertCoordToF(Coord);
			OnCursorChanged();
		}

		private void OnCursorChanged()
		{
			if (CursorChanged != null) {
				CursorChanged(this, new CursorChangedEventArgs<TCoord, TCoordF>());
			}
		}

		/// <summary>
		/// Copies the moves (the caller may reuse its list); null clears them.
		/// </summary>
		public void SetPossibleMoves(IEnumerable<TCoord> moves)
		{
			possibleMoves.Clear();
			if (moves != null) {
				possibleMoves.AddRange(moves);
			}
			if (PossibleMovesChanged != null) {
				PossibleMovesChanged(this, new PossibleMovesChangedEventArgs<TCoord>(moves == null ? null : possibleMoves));
			}
		}

		public bool IsPossibleMove(TCoord Coord)
		{
			return possibleMoves.Contains(Coord);
		}

		public bool HasPossibleMoves()
		{
			return possibleMoves.Count > 0;
		}

		#endregion

		#region Copy, factory

		public TBoard Copy()
		{
			TBoard copy = Factory<TBoard>.Create();
			CopyTo(copy);
			return copy;
		}

		/// <summary>
		/// Fills Dest with copies of every space and its pieces, and the cursor state.
		/// </summary>
		public virtual void CopyTo(TBoard Dest)
		{
			Dest.spaces.Clear();
			Dest.pieces.Clear();
			foreach (KeyValuePair<TCoord, TSpace> kvp in spaces) {
				TSpace copy = kvp.Value.Copy();
				Dest.spaces.Add(kvp.Key, copy);
				for (int i = 0; i < copy.Occupants.Count; i++) {
					Dest.pieces.Add((TGamePiece)copy.Occupants[i], kvp.Key);
				}
			}
			Dest.CursorEnabled = CursorEnabled;
			Dest.CursorCoordsF = CursorCoordsF;
		}

		public void Initialize()
		{
			Reset();
		}

		public void Initialize(bool Setting)
		{
			throw new NotSupportedException();
		}

		public void Initialize(int Capacity)
		{
			throw new NotSupportedException();
		}

		public void Initialize(object A)
		{
			throw new NotSupportedException();
		}

		public void Initialize(object A, object B)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Hands the board back to the pool; it must not be used afterwards.
		/// </summary>
		public void Dispose()
		{
			Factory<TBoard>.Release((TBoard)this);
		}

		#endregion

		#region IBoard

		IBoardCoord IBoard.DefaultCursorCoords { get { return DefaultCursorCoords; } }
		IBoardCoord IBoard.CursorCoords { get { return CursorCoords; } }
		IBoardCoordF IBoard.CursorCoordsF {
			get { return CursorCoordsF; }
			set { CursorCoordsF = (TCoordF)value; }
		}

		void IBoard.SetCursorLocation(IBoardCoord Coord)
		{
			SetCursorLocation((TCoord)Coord);
		}

		bool IBoard.AddPiece(IBoardCoord Coord, IGamePiece Piece)
		{
			return AddPiece((TCoord)Coord, (TGamePiece)Piece);
		}

		IBoardSpace IBoard.GetSpace(IBoardCoord Coord)
		{
			return GetSpace((TCoord)Coord);
		}

		bool IBoard.SpaceExists(IBoardCoord Coord)
		{
			return SpaceExists((TCoord)Coord);
		}

		void IBoard.ClearSpace(IBoardCoord Coord)
		{
			ClearSpace((TCoord)Coord);
		}

		#endregion
	}
}
