/*
 * Pairs the tile model and the insect model that draw one Hive piece, colours the tile by the
 * piece's owner, and places both at a board coordinate raised by the stack level.
 * AppendSpaceAnimations adds two half-length position animations per hop to a timeline supplied by
 * the caller, bending the midpoint away from occupied neighbours. MoveToSpace instead places both
 * models at the final spot at once and then raises MovementFinished. In both, the insect model is
 * enabled only while its piece is the top occupant of its space.
 */
using System;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Animations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.BoardGames.Hive;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive.Views
{
    class PieceParts
	{
		public event EventHandler<EventArgs> MovementFinished;

		public PieceParts(HiveBoard Board, IHiveGamePiece GamePiece)
		{				
			//tile
			Tile = new ModelVisual();
			Tile.Model = MotiveUtil.LoadContent<Model>("Models\\Tile\\tile");
			Tile.Color = HiveBoardView.ArmyToColor(GamePiece.Owner);
			Tile.TexturesEnabled = false;

			//insect
			Insect = new ModelVisual();
			Insect.UseCellShading = true;
			Insect.IsHighlighted = false;
			Insect.Model = HiveBoardView.GamePieceToModel(GamePiece);

			//set the rest
			this.GamePiece = GamePiece;
			// The piece is placed at its current space right away; no handler can be attached yet,
			// so no MovementFinished is raised here.
			MoveToSpace(Board, BoardCoord2D.Empty, GamePiece.Space.Coord, GamePiece.Level);
		}

		public ModelVisual Tile { get; private set; }
		public ModelVisual Insect { get; private set; }
		public IHiveGamePiece GamePiece { get; private set; }

		/// <summary>
		/// Length of one hop in seconds; each hop is split into two animations of half this, 0.125
		/// s each.
		/// </summary>
		public static float spaceMoveSeconds = .25f;
		public void AppendSpaceAnimations(HiveBoard Board, BoardCoord2D StartingSpace, BoardCoord2D PreviousSpace, BoardCoord2D SpaceCoord, Timeline FullAnimation)
		{
			// The Y difference picks the path shape: 1 or 2 get a bent two-step path, and any
			// other difference adds no animation.
			int spaceDistanceY = PreviousSpace.Y - SpaceCoord.Y;

			Vector3 prevPosition = HiveBoardView.BoardCoordToPosition(PreviousSpace);
			Vector3 spacePosition = HiveBoardView.BoardCoordToPosition(SpaceCoord);

			float WRatio = 0.0f;
			float ZRatio = 0.0f;

			if (Math.Abs(spaceDistanceY) == 1)
			{
				BoardCoord2D relevantAdjacent;
				if (spaceDistanceY == 1)
					relevantAdjacent = BoardCoord2D.Get(SpaceCoord.X, SpaceCoord.Y + 2);
				else
					relevantAdjacent = BoardCoord2D.Get(SpaceCoord.X, SpaceCoord.Y - 2);

				//neighbor is occupied, go to one side
				if (relevantAdjacent != StartingSpace && Board.GetSpace(relevantAdjacent) != null)
				{
					WRatio = 0.33f;
					ZRatio = 1.0f;
				}
				//neighbor is not occupied, go to middle
				else
				{
					WRatio = 0.67f;
					ZRatio = 0.0f;
				}

				// With the neighbour present, the midpoint covers 33% of the X change and all of
				// the Z change; without it, 67% of the X change and none of the Z change. The
				// midpoint's height is always 0.
				float diffW = (spacePosition.X - prevPosition.X) * WRatio;
				float diffZ = (spacePosition.Z - prevPosition.Z) * ZRatio;

				Vector3FromToByAnimation anim = Factory<Vector3FromToByAnimation>.Create();
				anim.TargetProperty = "Position";
				anim.To = new Vector3(prevPosition.X + diffW, 0, prevPosition.Z + diffZ);
				anim.Duration = TimeSpan.FromSeconds(spaceMoveSeconds / 2f);
				FullAnimation.Add(anim);

				Vector3FromToByAnimation anim2 = Factory<Vector3FromToByAnimation>.Create();
				anim2.TargetProperty = "Position";
				anim2.To = spacePosition;
				anim2.Duration = TimeSpan.FromSeconds(spaceMoveSeconds / 2f);
				FullAnimation.Add(anim2);
			}
			else if(Math.Abs(spaceDistanceY) == 2)
			{
				// The midpoint moves half the Z change and a fixed 0.5 sideways, and the sideways
				// sign flips when the adjacent space exists.
				float WDiff = .5f;
				float ZDiff = (spacePosition.Z - prevPosition.Z) * .5f;

				BoardCoord2D relevantAdjacent;
				if (ZDiff < 0)
					relevantAdjacent = BoardCoord2D.Get(SpaceCoord.X + (Math.Abs(SpaceCoord.Y) % 2), SpaceCoord.Y + 1);
				else
					relevantAdjacent = BoardCoord2D.Get(SpaceCoord.X + (Math.Abs(SpaceCoord.Y) % 2), SpaceCoord.Y - 1);

				//neighbor is occupied, go the other way
				if (relevantAdjacent != StartingSpace && Board.GetSpace(relevantAdjacent) != null)
					WDiff *= -1;

				Vector3FromToByAnimation anim = Factory<Vector3FromToByAnimation>.Create();
				anim.TargetProperty = "Position";
				anim.To = new Vector3(prevPosition.X + WDiff, 0, prevPosition.Z + ZDiff);
				anim.Duration = TimeSpan.FromSeconds(spaceMoveSeconds / 2f);
				FullAnimation.Add(anim);

				Vector3FromToByAnimation anim2 = Factory<Vector3FromToByAnimation>.Create();
				anim2.TargetProperty = "Position";
				anim2.To = spacePosition;
				anim2.Duration = TimeSpan.FromSeconds(spaceMoveSeconds / 2f);
				FullAnimation.Add(anim2);
			}

			// The check uses the piece's space at the time this runs, not its position during the
			// animation.
			Insect.Enabled = GamePiece.Space.GetTopOccupant() == GamePiece;
		}

		public void MoveToSpace(HiveBoard Board, BoardCoord2D PreviousSpace, BoardCoord2D SpaceCoord, int Level)
		{
			// Both models get the same point: the space's position raised by Level times
			// levelMult.
			Insect.Position = GetInsectPosition(SpaceCoord, Level);
			Tile.Position = GetTilePosition(SpaceCoord, Level);

			// Raised after both positions are set, so handlers see the final placement.
			if (MovementFinished != null)
				MovementFinished(this, EventArgs.Empty);

			Insect.Enabled = GamePiece.Space.GetTopOccupant() == GamePiece;
		}

		public static Vector3 GetInsectPosition(BoardCoord2D spaceCoord, float level)
		{
			return HiveBoardView.BoardCoordToPosition(spaceCoord) + new Vector3(0, level * HiveBoardView.levelMult, 0);
		}

		public static Vector3 GetTilePosition(BoardCoord2D spaceCoord, float level)
		{
			return HiveBoardView.BoardCoordToPosition(spaceCoord) + new Vector3(0, level * HiveBoardView.levelMult, 0);
		}
	}
}
