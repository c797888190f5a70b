using System;
using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// A board cell holding a stack of pieces: index 0 is the bottom, the last index the top.
	/// Subclasses give the grid geometry through AdjacentCoords and GetContiguousAdjacentCoords.
	/// </summary>
	public abstract class BoardSpace<TCoord, TSpace> : IBoardSpace<TCoord, TSpace>, IFactoryCreatable<TSpace>, IDisposable
		where TCoord : IBoardCoord
		where TSpace : BoardSpace<TCoord, TSpace>, new()
	{
		protected BList<IGamePiece> occupants = new BList<IGamePiece>();

		public TCoord Coord { get; set; }

		public IReadOnlyList<IGamePiece> Occupants { get { return occupants; } }

		public int NumOccupants { get { return occupants.Count; } }

		public bool IsEmpty()
		{
			return occupants.Count == 0;
		}

		public bool CanAddPiece(IGamePiece GamePiece)
		{
			return true;
		}

		public bool CanRemovePiece(IGamePiece GamePiece)
		{
			return occupants.Contains(GamePiece);
		}

		/// <summary>
		/// Puts the piece on top of the stack and points the piece at this space.
		/// </summary>
		public void AddPiece(IGamePiece GamePiece)
		{
			occupants.Add(GamePiece);
			GamePiece.Space = this;
		}

		public void RemovePiece(IGamePiece GamePiece)
		{
			if (!occupants.Remove(GamePiece)) {
				throw new ArgumentException("The piece " + GamePiece + " is not in the space at " + Coord);
			}
		}

		public void RemoveAllPieces()
		{
			occupants.Clear();
		}

		/// <summary>
		/// Null when the space is empty.
		/// </summary>
		public IGamePiece GetTopOccupant()
		{
			return occupants.Count == 0 ? null : occupants[occupants.Count - 1];
		}

		public IGamePiece GetBottomOccupant()
		{
			return occupants.Count == 0 ? null : occupants[0];
		}

		/// <summary>
		/// Counts the neighbouring spaces on the board that hold at least one piece.
		/// </summary>
		public int NumOccupiedAdjacentSpaces(IBoard board)
		{
			int count = 0;
			IReadOnlyList<TCoord> adjacentCoords = AdjacentCoords;
			for (int i = 0; i < adjacentCoords.Count; i++) {
				IBoardSpace space = board.GetSpace(adjacentCoords[i]);
				if (space != null && !space.IsEmpty()) {
					count++;
				}
			}
			return count;
		}

		public abstract IReadOnlyList<TCoord> AdjacentCoords { get; }

		/// <summary>
		/// The neighbours in ring order, so consecutive entries are neighbours of each other too.
		/// </summary>
		public abstract IReadOnlyList<TCoord> GetContiguousAdjacentCoords();

		/// <summary>
		/// One entry per neighbour in ring order, null where the board has no space.
		/// </summary>
		public void GetContiguousAdjacentSpaces(IBoard board, BList<TSpace> contiguousAdjacentSpaces)
		{
			GetContiguousAdjacentSpaces(board, false, contiguousAdjacentSpaces);
		}

		public void GetContiguousAdjacentSpaces(IBoard board, bool omitNullSpaces, BList<TSpace> contiguousAdjacentSpaces)
		{
			IReadOnlyList<TCoord> coords = GetContiguousAdjacentCoords();
			for (int i = 0; i < coords.Count; i++) {
				TSpace space = board.GetSpace(coords[i]) as TSpace;
				if (space != null || !omitNullSpaces) {
					contiguousAdjacentSpaces.Add(space);
				}
			}
		}

		/// <summary>
		/// Adds the board's own space objects of the occupied neighbours, in ring order.
		/// </summary>
		public void GetContiguousOccupiedAdjacentSpaces(IBoard board, BList<TSpace> contiguousOccupiedAdjacentSpaces)
		{
			IReadOnlyList<TCoord> coords = GetContiguousAdjacentCoords();
			for (int i = 0; i < coords.Count; i++) {
				TSpace space = board.GetSpace(coords[i]) as TSpace;
				if (space != null && !space.IsEmpty()) {
					contiguousOccupiedAdjacentSpaces.Add(space);
				}
			}
		}

		/// <summary>
		/// None unless a grid type has diagonal neighbours apart from its adjacent ones.
		/// </summary>
		public virtual IEnumerable<TCoord> DiagonalCoords { get { return new TCoord[0]; } }

		#region IFactoryCreatable

		public void Initialize()
		{
			occupants.Clear();
			Coord = default(TCoord);
		}

		public void Initialize(bool Setting)
		{
			throw new NotSupportedException();
		}

		public void Initialize(int Capacity)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A is the coordinate of the space.
		/// </summary>
		public void Initialize(object A)
		{
			occupants.Clear();
			Coord = (TCoord)A;
		}

		public void Initialize(object A, object B)
		{
			throw new NotSupportedException();
		}

		public virtual void CopyTo(TSpace Dest)
		{
			Dest.Coord = Coord;
		}

		public TSpace Copy()
		{
			return Factory<TSpace>.Copy((TSpace)this);
		}

		IBoardSpace IBoardSpace.Copy()
		{
			return Copy();
		}

		/// <summary>
		/// Empties the space and hands it back to the pool, so a later Copy starts from no pieces.
		/// </summary>
		public void Dispose()
		{
			occupants.Clear();
			Factory<TSpace>.Release((TSpace)this);
		}

		#endregion
	}
}
