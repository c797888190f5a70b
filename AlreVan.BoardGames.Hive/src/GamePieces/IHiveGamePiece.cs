/*
 * Declares the contract for a Hive piece, which also extends IGamePiece and IDisposable. It covers
 * move and placement queries against a HiveBoard, the HiveSpace the piece sits on, and the game
 * settings. It also covers owner and stack level, its movement sound and XML writing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;
using System.Xml;
using System.Xml.Serialization;

namespace AlreVan.BoardGames.Hive.GamePieces
{
	public interface IHiveGamePiece : IGamePiece, IDisposable
	{
		HiveGamePieceType PieceType { get; }
		/// <summary>
		/// Returns destination coordinates and also hands back a MovementRestriction through the
		/// out parameter.
		/// </summary>
		IReadOnlyList<BoardCoord2D> GetValidMoves(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, out MovementRestriction Restriction);
		/// <summary>
		/// Writes results into the list the caller passes in rather than returning one.
		/// </summary>
		void GetValidPlacements( HiveBoard hiveBoard, HiveGameSettings gameSettings, AlreVan.GameCommon.BList<BoardCoord2D> ValidPlacements );
		HiveSpace Space { get; }
		bool HasAtLeastOneMove( HiveBoard board, HiveSpace boardSpace, HivePlayerArmyType playerWhoseTurnItIs );
		HivePlayerArmyType Owner { get; set; }
		void SetOwner( HivePlayerArmyType Owner );
		int Level { get; }
		bool IsCovered( HiveSpace spaceWhereThisPieceIs );
		bool IsFreeToMoveFrom( HiveBoard board, HiveSpace originalSpace );
		bool IsFreeToMoveTo( HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination);
		bool ObeysOneHiveRule( HiveBoard board, HiveSpace originalSpace );
		bool IsValidPlacement( HiveBoard board, HiveGameSettings gameSettings, BoardCoord2D destination );
		/// <summary>
		/// The path is written into the caller-supplied list.
		/// </summary>
		void GetPathForMove( HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, BList<BoardCoord2D> path, HivePlayerArmyType playerArmyType );
		void PlayMovementSound( );
        void writeXml(XmlWriter writer);
	}
}
