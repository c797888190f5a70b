namespace AlreVan.BoardGames.BoardGameCommon
{

	/// <summary>
	/// The iBoardCoord to use when you want the world to show you the cursor's
	/// coordinates, etc.
	/// </summary>
	public interface IBoard
	{

		/// <summary>
		/// The starting cursor location on the board
		/// </summary>
		IBoardCoord DefaultCursorCoords { get; }
	
		/// <summary>
		/// Returns the number of pieces on the board.
		/// </summary>
		int NumPieces{get;}

		/// <summary>
		/// Turning the cursor on or off is separate from its position, which is held in
		/// CursorCoords and CursorCoordsF.
		/// </summary>
		bool CursorEnabled{get;set;}

		IBoardCoord CursorCoords { get; }
		/// <summary>
		/// The float cursor position is moved by the gamepad, while CursorCoords holds the cell
		/// position.
		/// </summary>
		IBoardCoordF CursorCoordsF { get; set;}
		void SetCursorLocation(IBoardCoord Coord);

		/// <summary>
		/// Returns whether the piece was added to the space at Coord.
		/// </summary>
		bool AddPiece(IBoardCoord Coord, IGamePiece Piece);

		IBoardSpace GetSpace(IBoardCoord Coord);

		/// <summary>
		/// Returns true if the space was within bounds
		/// </summary>
		/// <param name="Coord"></param>
		/// <returns></returns>
		bool SpaceExists(IBoardCoord Coord);
		
		void ClearSpace(IBoardCoord iBoardCoord);
		void Reset();
	}	
}
