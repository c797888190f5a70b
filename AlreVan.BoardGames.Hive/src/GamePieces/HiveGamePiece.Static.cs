using System;
using System.Xml;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.GamePieces
{
    /// <summary>
    /// Rules and helpers shared by every Hive piece that need no piece instance.
    /// </summary>
    public static class HiveGamePiece
    {
        /// <summary>
        /// The freedom-to-move test for a piece at levelToExamine (1 = on the ground) stepping from
        /// originalSpace to the neighbouring destination: the destination stack must be lower than
        /// that level, and the two cells beside the step must not both reach it (a closed gate).
        /// </summary>
        public static bool IsFreeToMoveTo_Static(HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination, int levelToExamine)
        {
            HiveSpace destinationSpace = board.GetSpace(destination);
            if (destinationSpace != null && destinationSpace.NumOccupants >= levelToExamine)
            {
                return false;
            }
            BList<BoardCoord2D> gate = Factory<BList<BoardCoord2D>>.Create(2);
            HexSpace.SharedNeighborCoordsWithDirection(originalSpace.Coord, HexSpace.DirectionToGetFromAToB(originalSpace.Coord, destination), gate);
            int gateSidesAtLevel = 0;
            foreach (BoardCoord2D coord in gate)
            {
                HiveSpace side = board.GetSpace(coord);
                if (side != null && side.NumOccupants >= levelToExamine)
                {
                    gateSidesAtLevel++;
                }
            }
            gate.Dispose();
            return gateSidesAtLevel < 2;
        }

        public static IHiveGamePiece CreatePiece(HiveGamePieceType pieceType, HivePlayerArmyType owner)
        {
            switch (pieceType)
            {
                case HiveGamePieceType.Ant:
                    return Factory<Ant>.Create(owner);
                case HiveGamePieceType.Beetle:
                    return Factory<Beetle>.Create(owner);
                case HiveGamePieceType.Grasshopper:
                    return Factory<Grasshopper>.Create(owner);
                case HiveGamePieceType.Queen:
                    return Factory<Queen>.Create(owner);
                case HiveGamePieceType.Spider:
                    return Factory<Spider>.Create(owner);
                case HiveGamePieceType.Pillbug:
                    return Factory<Pillbug>.Create(owner);
                default:
                    throw new NotSupportedException("No piece class for " + pieceType);
            }
        }

        /// <summary>
        /// Reads one piece as HiveGamePiece&lt;T&gt;.writeXml writes it,
        /// &lt;{PieceType}&gt;&lt;Owner&gt;…&lt;/Owner&gt;&lt;/{PieceType}&gt;, and leaves the reader after it.
        /// </summary>
        public static IHiveGamePiece loadXml(XmlReader reader)
        {
            HiveGamePieceType pieceType = (HiveGamePieceType)Enum.Parse(typeof(HiveGamePieceType), reader.Name);
            reader.ReadStartElement();
            string owner = reader.ReadElementContentAsString();
            reader.ReadEndElement();
            return CreatePiece(pieceType, owner.Contains(HivePlayerArmyType.BLACK_STR) ? HivePlayerArmyType.Black : HivePlayerArmyType.White);
        }

        /// <summary>
        /// For tests: puts a piece on each neighbour of center in the given directions.
        /// </summary>
        public static void BuildBoardAroundCenter(BoardCoord2D center, HexDirection[] directions, HiveBoard board)
        {
            foreach (HexDirection direction in directions)
            {
                board.AddPiece(HexSpace.CoordsInDirection(center, direction), Factory<Ant>.Create(HivePlayerArmyType.White));
            }
        }
    }
}
