using System;
using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{

	/// <summary>
	/// IBoardSpaces are a Hive space which can have pieces on it or which can be empty.
	/// </summary>
	public interface IBoardSpace<TBoardCoord, TBoardSpace> : IBoardSpace
		where TBoardCoord : IBoardCoord
		where TBoardSpace : IBoardSpace
	{

		/// <summary>
		/// The coordinate this space sits at. Its neighbours are worked out from it.
		/// </summary>
		TBoardCoord Coord { get; }

		/// <summary>
		/// The neighbouring coordinates counted as adjacent by each space type.
		/// </summary>
		IReadOnlyList<TBoardCoord> AdjacentCoords { get; }
		
		IReadOnlyList<TBoardCoord> GetContiguousAdjacentCoords();

		/// <summary>
		/// Populates the passed in contiguousAdjacentSpaces with the board spaces that are immediately next to this
		/// (not spaces that are adjacent to spaces that are adjacent to this).
		/// 
		/// Note that the following imagery likely assumes that we're trying to get the spaces next to the coordinate
		/// (#,#), and all of the spaces below it (#,+1) are farther away.  Also, all of the
		/// spaces to the right (+1,#) are closer.
		/// 
		/// AB
		/// CD
		/// AC (#,#) (#,+1)
		/// BD (+1,#) (+1, +1)
		/// 
		///        A.AboveLeft = (#,# + 1) = B
		///        A.AboveRight = (#,# - 1) = ArgumentException
		///        A.Above = (#,# + 2) = ArgumentException
		/// 
		///        A.Right = (#-1,# + 2) = ArgumentException
		///        A.BelowRight = (#-1,# + 1) = ArgumentException()
		///        A.Below = (#-1,#) = C
		///        A.BelowLeft = (#-1,# - 1) = ArgumentException()
		///        A.Left = (#-1,# + 1) = ArgumentException()
		/// </summary>
		/// <param name="contiguousAdjacentSpaces"></param>
		void GetContiguousAdjacentSpaces(IBoard board, BList<TBoardSpace> contiguousAdjacentSpaces);

		/// <summary>
		/// With omitNullSpaces set, neighbour positions that have no space on the board are left
		/// out.
		/// </summary>
		void GetContiguousAdjacentSpaces(IBoard board, bool omitNullSpaces, BList<TBoardSpace> contiguousAdjacentSpaces);


		/// <summary>
		/// Populates the passed in contiguousOccupiedAdjacentSpaces with the board spaces that are immediately next to this
		/// (not spaces that are adjacent to adjacent spaces) AND are occupied.
		/// 
		/// AB
		/// C.
		/// AC (#,#) (#,+1)
		/// .. (+1,#) (+1, +1)
		/// 
		/// If you GetContiguousOccupiedAdjacentSpaces for A (#,#), 
		///     A.AboveLeft() = (#,# + 1) = B
		///     A.AboveRight() = (#,# - 1) (null)
		///     A.Above() = (#,# + 2) (null)
		///     A.Right() = (#-1,# + 2) (null)
		///     A.BelowRight() = (#-1,# + 1) (null)
		///     A.Below() = (#-1,#) = C
		///     A.BelowLeft() = (#-1,# - 1) (null)
		///     A.Left() = (#-1,# + 1)(null)
		///     
		/// GetContiguousOccupiedAdjacentSpaces(contiguousOccupiedAdjacentSpaces) returns contiguousOccupiedAdjacentSpaces = {B, C}
		/// </summary>
		void GetContiguousOccupiedAdjacentSpaces(IBoard board, BList<TBoardSpace> contiguousOccupiedAdjacentSpaces);
		
		/// <summary>
		/// Neighbours reached diagonally, for space types that have them.
		/// </summary>
		IEnumerable<TBoardCoord> DiagonalCoords { get; }

		//Create a copy of this
		TBoardSpace Copy();
	}
}
