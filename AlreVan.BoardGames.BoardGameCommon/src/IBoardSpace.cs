using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// IBoardSpaces are a Hive space which can have pieces on it or which can be empty.
	/// </summary>
	public interface IBoardSpace
	{
		/// <summary>
		/// Returns a copy that game-tree search can change without touching the live board.
		/// </summary>
		IBoardSpace Copy();

		/// <summary>
		/// Returns the number of pieces in this space.
		/// </summary>
		int NumOccupants { get; }
	
		/// <summary>
		/// Returns true if a piece could be added to this space _right_ now.
		/// </summary>
		/// <param name="GamePiece"></param>
		/// <returns></returns>
		bool CanAddPiece(IGamePiece GamePiece);

		/// <summary>
		/// Returns true if a piece could be removed to this space.
		/// </summary>
		/// <param name="GamePiece"></param>
		/// <returns></returns>
		bool CanRemovePiece(IGamePiece GamePiece);
	
		/// <summary>
		/// Adds piece to this list.  Does not check to see if the other piece can occupy this space.
		/// </summary>
		/// <param name="GamePiece"></param>
		void AddPiece(IGamePiece GamePiece);

		/// <summary>
		/// Throws an exception if the piece ins't in this space.
		/// </summary>
		/// <param name="GamePiece"></param>
		void RemovePiece(IGamePiece GamePiece);
		
		/// <summary>
		/// Leaves the space empty, after which IsEmpty is true.
		/// </summary>
		void RemoveAllPieces();

		bool IsEmpty();

	}
}
