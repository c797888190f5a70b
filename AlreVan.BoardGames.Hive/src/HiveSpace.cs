/*
 * Holds one hex position's stack of Hive pieces, from the bottom up. CopyTo appends copies of each
 * occupant to Dest in stack order and sets Dest's coordinate. GetLevelOf returns a piece's
 * position in the stack, and GetTopOccupant hides the base method to return the Hive piece type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive
{
    public class HiveSpace : HexSpace<HiveSpace>
    {
        private List<ModelVisual> tileStack = new List<ModelVisual>();

        public override void CopyTo(HiveSpace Dest)
        {
            Dest.Coord = this.Coord;
            for (int i = 0; i < Occupants.Count; ++i)
            {
                IGamePiece piece = Occupants[i];
                Dest.AddPiece(piece.Copy());
            }
        }

        public int GetLevelOf(IHiveGamePiece GamePiece)
        {
            return occupants.IndexOf(GamePiece);
        }

        public new IHiveGamePiece GetTopOccupant()
        {
            // The cast throws InvalidCastException if the top occupant is not an IHiveGamePiece.
            return (IHiveGamePiece)base.GetTopOccupant();
        }
    }
}
