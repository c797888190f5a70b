/*
 * A Hive ply that moves the top piece of one space to another, identified by its source and
 * destination coordinates. Instances are made through Factory: Initialize takes the two
 * coordinates in the same order as the constructor, and CopyTo and Dispose carry or clear both
 * fields. Write serialises the coordinates after the base data, and BuildFromReader reads them
 * back in the same order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using System.IO;

using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;


namespace AlreVan.BoardGames.Hive.Plies
{
    public class HivePly_Movement : HivePly<HivePly_Movement>
    {
        public BoardCoord2D SourceLocation, DestinationLocation;

        [Obsolete("Must use Factory to create a ply using more than zero parameters!",false)]
        public HivePly_Movement()
        {
            //So that the memory manager can supply memory...
        }

        /// <summary>
        /// Obsolete with false only raises a compiler warning, so this constructor still compiles
        /// and runs.
        /// </summary>
        [Obsolete("Must use Factory to create a ply using more than zero parameters!", false)]
        public HivePly_Movement(BoardCoord2D sourceLocation, BoardCoord2D destLocation)
        {
            this.SourceLocation = sourceLocation;
            this.DestinationLocation = destLocation;
        }

        public override HivePlyType GetHivePlyType()
        {
            return HivePlyType.HivePly_Movement;
        }

        public override void Initialize(object A, object B)
        {
            SourceLocation = (BoardCoord2D)A;
            DestinationLocation = (BoardCoord2D)B;
        }
        public override void CopyTo(HivePly_Movement Dest)
        {
            base.CopyTo(Dest);
            Dest.SourceLocation = SourceLocation;
            Dest.DestinationLocation = DestinationLocation;
        }
        public override void Dispose()
        {
            base.Dispose();
            // Because null is assigned, BoardCoord2D is a reference type, and a disposed ply holds
            // no coordinates.
            SourceLocation = null;
            DestinationLocation = null;
        }
        public override void PlaySound(IGameController gameController)
        {
            var hiveController = (HiveController)gameController;
            // The piece is looked up at SourceLocation, so this must run before the move is
            // applied; EnactPly calls PlaySound before EnactPlyOnState.
            var piece = hiveController.GameData.Board.GetSpace(this.SourceLocation).GetTopOccupant();
            piece.PlayMovementSound();
        }

        public override string ToString()
        {
            return this.GetType() + "{SourceLocation: " + SourceLocation + ", DestinationLocation: " + DestinationLocation + "}";
        }
        public override int GetHashCode()
        {
            // For source (1,2) and destination (3,4): 944, 38706, 1586949, 65064913. Swapping
            // source and destination gives a different hash.
            int result = 23;
            result = result * 41 + SourceLocation.X;
            result = result * 41 + SourceLocation.Y;
            result = result * 41 + DestinationLocation.X;
            result = result * 41 + DestinationLocation.Y;
            return result;
        }

        public override void Write(PacketWriter packetWriter)
        {
            base.Write(packetWriter);
            // The order here, source first, must match the reads in BuildFromReader.
            SourceLocation.WritePackets(packetWriter);
            DestinationLocation.WritePackets(packetWriter);
        }

        public static HivePly_Movement BuildFromReader(BinaryReader packetReader)
        {
            var sourceLocation = BoardCoord2D.ReadPackets(packetReader);
            var destLocation = BoardCoord2D.ReadPackets(packetReader);
            return Factory<HivePly_Movement>.Create(sourceLocation, destLocation);
        }
    }
}
