/*
 * Represents a ply that places a new piece of a given type at a board coordinate. Its hash code is
 * built from the piece type and both coordinates, and HivePly's Equals relies on it for equality.
 * It is written to the network as the ply type, then the piece type name, then the coordinates,
 * and BuildFromReader reads those fields back in the same order.
 */
using System;
using System.Reflection;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.Plies
{
    public class HivePly_Placement : HivePly<HivePly_Placement>
    {
        public HiveGamePieceType PieceTypeToPlace;
        public BoardCoord2D LocationToPlacePiece;
        /// <summary>
        /// Shared by all instances; it is filled once by Initialize(object) and used by
        /// GetHashCode.
        /// </summary>
        private static HiveGamePieceType[] _allPieceTypes;

        [Obsolete("Use FactoryCreatable", true)]
        public HivePly_Placement() { }

        [Obsolete("Use FactoryCreatable", true)]
        public HivePly_Placement(HiveGamePieceType pieceToPlace, BoardCoord2D locationToPlacePiece) {
            PieceTypeToPlace = pieceToPlace;
            LocationToPlacePiece = locationToPlacePiece;
        }

        public override HivePlyType GetHivePlyType() {
            return HivePlyType.HivePly_Placement;
        }

        public override void Initialize(object A) {
            LocationToPlacePiece = (BoardCoord2D) A;
            // The enum values are gathered only on the first call, and GetHashCode depends on this
            // array having been filled already.
            if (_allPieceTypes == null) {
                var enumVals = MotiveUtil.GetEnumValues(typeof(HiveGamePieceType));
                _allPieceTypes = new HiveGamePieceType[enumVals.Length];
                for (int i = 0; i < enumVals.Length; i++) {
                    System.Enum enumVal = enumVals[i];
                    _allPieceTypes[i] = (HiveGamePieceType) enumVal;
                }
            }
        }

        public override void CopyTo(HivePly_Placement Dest)
        {
            base.CopyTo(Dest);
            Dest.PieceTypeToPlace = this.PieceTypeToPlace;
            Dest.LocationToPlacePiece = this.LocationToPlacePiece;
        }

        public override void Dispose() {
            base.Dispose();
            // The location is cleared after the instance goes back to the pool.
            LocationToPlacePiece = null;
        }

        public override void PlaySound(IGameController gameController) {
            Sound.PlayDirect(HiveSound.HivePiecePlacement);
        }

        public override string ToString() {
            // DeclaringType here resolves to HivePly_Placement, so the output starts with that
            // class's full name.
            return MethodBase.GetCurrentMethod().DeclaringType
                + "{PieceTypeToPlace: " + PieceTypeToPlace
                + ", LocationToPlacePiece: " + LocationToPlacePiece + "}";
        }

        public override int GetHashCode() {
            // The result is 19 plus the piece type's position in _allPieceTypes, then multiplied
            // by 37 and X added, then multiplied by 37 and Y added. For example, index 2 with (1,
            // −3) gives 21, then 778, then 28783. A type missing from the array counts as −1.
            int hash = 19
                + Array.IndexOf(_allPieceTypes, PieceTypeToPlace);
            hash = (hash * 37) + LocationToPlacePiece.X;
            hash = (hash * 37) + LocationToPlacePiece.Y;
            return hash;
        }

        #region Networking methods
        public override void Write(Microsoft.Xna.Framework.Net.PacketWriter packetWriter) {
            base.Write(packetWriter);
            // The piece type is sent as its enum name, after the ply type written by base.Write
            // and before the coordinates.
            packetWriter.Write(PieceTypeToPlace.ToString());
            LocationToPlacePiece.WritePackets(packetWriter);
        }

        public static HivePly_Placement BuildFromReader(System.IO.BinaryReader packetReader) {
            // HivePly.Read has already consumed the ply type string, so the stream starts at the
            // piece type name here.
            HiveGamePieceType pieceType =
                (HiveGamePieceType) Enum.Parse(
                    typeof(HiveGamePieceType), packetReader.ReadString(), true);
            BoardCoord2D coords = BoardCoord2D.ReadPackets(packetReader);
            HivePly_Placement returnPly =
                Factory<HivePly_Placement>.Create(coords);
            // The piece type is assigned after Create, which is given only the coordinates.
            returnPly.PieceTypeToPlace = pieceType;
            return returnPly;
        }
        #endregion
    }
}
