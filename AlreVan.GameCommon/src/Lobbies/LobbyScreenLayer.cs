/*
 * Draws a lobby by splitting the title-safe area into one rectangle per slot and asking each slot
 * of the owning LobbyScreen to draw itself in its rectangle. GetSlotRectangles builds the
 * rectangles and slotRectangles caches them. The cache is rebuilt only when the slot count differs
 * from the cached list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using AlreVan.GameCommon.FakeNunit;


namespace AlreVan.GameCommon.Lobbies
{
	public class LobbyScreenLayer<TGameData, TGameSettings, TPlayerData>
		: ScreenLayer
		where TGameData : IGameData<TGameSettings, TPlayerData>, new()
		where TGameSettings : IGameSettings, new()
		where TPlayerData : IPlayerData, IRemotePlayerData, new()
	{
		private LobbyScreen<TGameData, TGameSettings,TPlayerData> _lobbyScreen;
		public Rectangle boundingRectangle;
		public List<Rectangle> slotRectangles;
		protected Texture2D pixel;

		public LobbyScreenLayer(LobbyScreen<TGameData, TGameSettings, TPlayerData> Screen )
			:base(Screen)
		{
			_lobbyScreen = Screen;
			// Captured once here; the cached rectangles are not rebuilt when this public field
			// changes, only when the slot count does.
			boundingRectangle = GameBase.GraphicsDevice.Viewport.TitleSafeArea;
		}

		public override void LoadContent_DuringLoadingScreen()
		{
			base.LoadContent_DuringLoadingScreen();
			// A one-pixel white texture, available only after content loading has run.
			pixel = new Texture2D (GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
			pixel.SetData<Color>(new Color[] { Color.White });
		}

		public override void Draw(Microsoft.Xna.Framework.GameTime gameTime, RelativeSpriteBatch spriteBatch)
		{
			base.Draw(gameTime, spriteBatch);

			int numSlots = _lobbyScreen.NumSlots();

			if (this.slotRectangles == null || this.slotRectangles.Count != numSlots)
			{
				this.slotRectangles = this.GetSlotRectangles(numSlots);
			}

			for (int i = 0; i < numSlots; i++)
			{
				// Index i must be valid in slotRectangles, so GetSlotRectangles must return
				// exactly numSlots entries.
				_lobbyScreen.GetSlot(i).Draw(base.batch, this.slotRectangles[i], gameTime);
			}
		}

		protected virtual List<Rectangle> GetSlotRectangles ( int numberOfSlots )
		{

			// Supported counts are 0, 1, 2 and 4. An odd pixel remainder goes to the right column
			// and the bottom row, e.g. a width of 1281 gives halves of 640 and 641.
			List<Rectangle> rectangles = new List<Rectangle>(numberOfSlots);
			switch ( numberOfSlots )
			{
				case 1:
					rectangles.Add(this.boundingRectangle);
					break;
				case 2:
					int width = (int)System.Math.Floor(this.boundingRectangle.Width / 2d);
					rectangles.Add(new Rectangle(this.boundingRectangle.X, this.boundingRectangle.Y, width, this.boundingRectangle.Height));
					rectangles.Add(new Rectangle(this.boundingRectangle.X + width, this.boundingRectangle.Y, this.boundingRectangle.Width - width, this.boundingRectangle.Height));
					break;
				case 4:
					width = (int)System.Math.Floor(this.boundingRectangle.Width / 2d);
					int height = (int)System.Math.Floor(this.boundingRectangle.Height / 2d);
					rectangles.Add(new Rectangle(this.boundingRectangle.X, this.boundingRectangle.Y, width, height));
					rectangles.Add(new Rectangle(this.boundingRectangle.X + width, this.boundingRectangle.Y, this.boundingRectangle.Width - width, height));
					// The bottom row starts one top-row height down and takes the remaining
					// height, e.g. a height of 721 gives 360 then 361.
					rectangles.Add(new Rectangle(this.boundingRectangle.X, this.boundingRectangle.Y + height, width, this.boundingRectangle.Height - height));
					rectangles.Add(new Rectangle(this.boundingRectangle.X + width, this.boundingRectangle.Y + height, this.boundingRectangle.Width - width, this.boundingRectangle.Height - height));
					break;
				case 0:
					break;
				default:
					// if you hit this assertion, you need to implement this number of slots!
					Assert.Fail("Attempted to use a LobbyScreen with " + numberOfSlots + " slots, but the boundary-division is not defined for that number of slots. Must implement that in LobbyScreenLayer::GetSlotRectangles() before using a lobby with this number of slots!");
					break;
			}
			return rectangles;
		}

	}
}
