using System.Collections.Generic;
using System;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// IGamePieces are a game piece that is in a Hive BoardSpace and that knows
	/// the Space that it is located in.
	/// </summary>
	public interface IGamePiece : IDisposable
	{
		/// <summary>
		/// Kept pointing at the space that holds the piece, so moves can start from it.
		/// </summary>
		IBoardSpace Space { get; set; }

		int Orientation { get; set; }

        IGamePiece Copy();

        /// <summary>
        /// Returns true if the provided move is a valid move for the piece that's
        /// at destination.
        /// </summary>
        /// <param name="board"></param>
        /// <param name="mySpace"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        bool IsValidMove(IBoard board, IBoardSpace mySpace, IBoardCoord destination, PlayerArmyType playerWhoseTurnItIs);
        /// <summary>
        /// Lists every destination the piece can move to. The out restriction reports why moves may
        /// be limited.
        /// </summary>
        IReadOnlyList<IBoardCoord> GetValidMoves(IBoard board, IBoardSpace mySpace, PlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction);

        PlayerArmyType Owner { get; }
        
        int ID { get; }

        void SetOwner(PlayerArmyType Owner);
	}
}
