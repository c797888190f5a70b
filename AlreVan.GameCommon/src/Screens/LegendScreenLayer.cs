/*
 * Draws a row of legend entries along the bottom of the title-safe area, each a button icon
 * followed by its label. The constructor picks a button-to-path map for small or large icons, and
 * content loading turns it into a button-to-texture map. Entries are kept in legendEntries, with a
 * parallel entrySizes list that AssureSizesAreCalculated fills lazily; that method also lays out
 * the strip and the gap between entries. Draw loads content itself if needed, then walks the
 * entries left to right.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using AlreVan.GameCommon;
using AlreVan.GameCommon.FakeNunit;

namespace AlreVan.GameCommon.Screens
{
	public class LegendScreenLayer : ScreenLayer
	{
		/// <summary>
		/// Gap in pixels between an icon and its label, counted both in sizing and in drawing.
		/// </summary>
		protected static int H_PADDING_BETWEEN_PIC_AND_TEXT = 10;

		private Dictionary<int, string> fileNamesForButtonTextures;
		protected Dictionary<int, Texture2D> textureByButton;
		protected List<KeyValuePair<int, string>> legendEntries;
		protected List<Vector2> entrySizes;
		protected int tallestEntry;
		protected Rectangle legendBoundary;
		protected float hPaddingBetweenEntries;

		public SpriteFont LegendFont { get; set; }
		public Color FontColor { get; set; }
		public Color DropShadowColor { get; set; }

		public LegendScreenLayer(IScreen screen) : this(screen, false)
		{}

		public LegendScreenLayer(IScreen screen, bool useSmallButtons) : base(screen)
		{
			if (fileNamesForButtonTextures == null)
			{
				if (useSmallButtons)
				{
					fileNamesForButtonTextures = new Dictionary<int, string> ()
					{
						{ (int)Buttons.A,      "Textures/xboxControllerButtonA_40"         },
						{ (int)Buttons.B,      "Textures/xboxControllerButtonB_40"         },
						{ (int)Buttons.X,      "Textures/xboxControllerButtonX_40"         },
						{ (int)Buttons.Y,      "Textures/xboxControllerButtonY_40"         },
						{ (int)Buttons.Start,  "Textures/xboxControllerStart_40"           },
						{ (int)Buttons.LeftStick, "Textures/xboxControllerLeftThumbstick_40"     },
						{ (int)Buttons.RightStick, "Textures/xboxControllerRightThumbstick_40"     },
						{ (int)Buttons.LeftShoulder, "Textures/xboxControllerLeftShoulder_40"     },
						{ (int)Buttons.RightShoulder, "Textures/xboxControllerRightShoulder_40"     }
					};
				}
				else
				{
					fileNamesForButtonTextures = new Dictionary<int, string> ()
					{
						{ (int)Buttons.A,      "Textures/xboxControllerButtonA_80"         },
						{ (int)Buttons.B,      "Textures/xboxControllerButtonB_80"         },
						{ (int)Buttons.X,      "Textures/xboxControllerButtonX_80"         },
						{ (int)Buttons.Y,      "Textures/xboxControllerButtonY_80"         },
						{ (int)Buttons.Start,  "Textures/xboxControllerStart_80"           },
						{ (int)Buttons.LeftStick, "Textures/xboxControllerLeftThumbstick_80"     },
						{ (int)Buttons.RightStick, "Textures/xboxControllerRightThumbstick_80"     },
						{ (int)Buttons.LeftShoulder, "Textures/xboxControllerLeftShoulder_80"     },
						{ (int)Buttons.RightShoulder, "Textures/xboxControllerRightShoulder_80"     }
					};
				}
			}
			legendEntries	= new List<KeyValuePair<int, string>> ();
			entrySizes		= new List<Vector2> ();
			FontColor		= Color.Gray;
			// The shadow color equals the font color by default, which makes Draw skip the shadow
			// pass.
			DropShadowColor = FontColor;
		}

		public override void LoadContent_DuringLoadingScreen ()
		{
			base.LoadContent_DuringLoadingScreen();

			if (textureByButton == null)
			{
				textureByButton = new Dictionary<int, Texture2D>(fileNamesForButtonTextures.Count);
				foreach (KeyValuePair<int,string> keyPair in fileNamesForButtonTextures)
				{
					textureByButton[keyPair.Key] = MotiveUtil.LoadContent<Texture2D>(keyPair.Value);
				}
			}

			// A font set before loading is kept; only an unset font falls back to the menu font.
			if (LegendFont == null)
			{
				LegendFont = MotiveUtil.LoadContent<SpriteFont> (GameBase.Settings.MENUFONT);
			}
		}

		/// <summary>
		/// The texture map doubles as the loaded flag: it stays null until content loading runs.
		/// </summary>
		protected bool ContentHasBeenLoaded () { return (textureByButton != null); }

		public virtual void ClearEntries ()
		{
			legendEntries.Clear();
			entrySizes.Clear();
			// Clearing both lists together keeps entrySizes aligned with legendEntries by index.
			tallestEntry = 0;
		}

		public void AddLegendEntry (Buttons button, string label)
		{
			// Only buttons in the texture map are accepted, because sizing and drawing look up
			// their textures by key.
			Assert.True(IsButtonSupported(button), "There is no texture in LegendScreenLayer for button: " + button + ". Please add it before attempting to put it in the legend!");

			// If content is not loaded yet, the size is left for a later AssureSizesAreCalculated
			// call, such as the one Draw makes.
			legendEntries.Add(new KeyValuePair<int, string>((int)button, label));
			AssureSizesAreCalculated();
		}

		public void AddLegendEntryIfNew (Buttons button, string label)
		{
			Assert.True(IsButtonSupported(button), "There is no texture in LegendScreenLayer for button: " + button + ". Please add it before attempting to put it in the legend!");

			// Duplicates are judged by button alone, so a second entry for the same button is
			// dropped even when its label differs.
			bool foundDuplicateButton = false;
			foreach (KeyValuePair<int, string> kvp in legendEntries)
			{
				if (kvp.Key == (int)button) {
					foundDuplicateButton = true;
					break;
				}
			}

			if (!foundDuplicateButton)
			{
				legendEntries.Add(new KeyValuePair<int, string>((int)button, label));
				AssureSizesAreCalculated();
			}
		}

		public virtual void AssureSizesAreCalculated ()
		{
			//We don't need to recalculate any entries once they have their size known!
			if (ContentHasBeenLoaded() && legendEntries.Count > entrySizes.Count)
			{
				KeyValuePair<int, string>[] arrayOfLegendEntries = legendEntries.ToArray();

				// Sizing starts at entrySizes.Count, so only entries added since the last call are
				// measured. This depends on entries only ever being appended, or cleared together
				// with their sizes.
				for (int i = entrySizes.Count; i < legendEntries.Count; i++)
				{
					KeyValuePair<int, string> legendEntry = arrayOfLegendEntries[i];
					int button = legendEntry.Key;
					string text = legendEntry.Value;

					Vector2 legendEntrySizes = default(Vector2);

					Vector2 sizeOfText = LegendFont.MeasureString(text);
					// Width is icon plus gap plus text, and height is the taller of icon and text;
					// e.g. an 80x80 icon with 120x40 text gives 210 by 80.
					legendEntrySizes.X = textureByButton[button].Width + H_PADDING_BETWEEN_PIC_AND_TEXT + sizeOfText.X;
					legendEntrySizes.Y = (int)System.Math.Max (textureByButton[button].Height, sizeOfText.Y);
					entrySizes.Add(legendEntrySizes);
					tallestEntry = (int)System.Math.Max(legendEntrySizes.Y, tallestEntry);
				}

				//Update Bounding Rectangle
				legendBoundary = GameBase.GraphicsDevice.Viewport.TitleSafeArea;
				//move to bottom of screen
				legendBoundary.Y += (legendBoundary.Height - tallestEntry);
				// The strip keeps the safe area's width and is moved down so its bottom meets the
				// safe area's bottom, with a height equal to the tallest entry.
				legendBoundary.Height = tallestEntry;

				//Figure horizontal pixel size of bounding rectangle
				float widthOfAllEntries = 0;
				foreach (Vector2 size in entrySizes)
				{
					widthOfAllEntries += size.X;
				}
				// The leftover width is split into count+1 equal gaps, one before each entry and
				// one after the last. E.g. a width of 1000 with entries of 300 and 200 gives 500/3
				// = 166.67, which Draw truncates to 166 per gap. The layout is recomputed only
				// when new entries get sized, not after ClearEntries alone.
				hPaddingBetweenEntries = (legendBoundary.Width - widthOfAllEntries) / (entrySizes.Count + 1);
			}
		}

		public Rectangle GetBoundingRectangle ()
		{
			return legendBoundary;
		}
		private bool IsButtonSupported (Buttons button)
		{
			return fileNamesForButtonTextures.ContainsKey((int)button);
		}

		public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
		{
			base.Draw(gameTime, spriteBatch);

			if (!ContentHasBeenLoaded()) { LoadContent_DuringLoadingScreen(); }

			AssureSizesAreCalculated();

			//Draw all
			int xOfCurrentEntry = legendBoundary.X;
			int yOfAllEntries = legendBoundary.Y;
			for (int i = 0; i < legendEntries.Count; i++)
			{
				KeyValuePair<int, string> legendEntry = legendEntries[i];
				int button = legendEntry.Key;
				string text = legendEntry.Value;
				Vector2 entrySize = entrySizes[i];

				//Draw Button
				xOfCurrentEntry += (int)hPaddingBetweenEntries;
				Texture2D buttonTexture = textureByButton[button];
				Vector2 buttonTopLeft = new Vector2(xOfCurrentEntry, yOfAllEntries);
				// Centers the icon vertically in the strip; e.g. a strip height of 80 and an icon
				// 40 tall give an offset of 20.
				buttonTopLeft.Y += (int)System.Math.Floor((legendBoundary.Height - buttonTexture.Height) / 2.0);

				spriteBatch.Draw(buttonTexture, buttonTopLeft, Color.White);

				//Draw String
				xOfCurrentEntry += buttonTexture.Width + H_PADDING_BETWEEN_PIC_AND_TEXT;
				Vector2 sizeOfText = this.LegendFont.MeasureString(text);
				Vector2 textTopLeft = new Vector2(xOfCurrentEntry, yOfAllEntries);
				textTopLeft.Y += (int)System.Math.Floor((legendBoundary.Height - sizeOfText.Y) / 2.0);

				// The shadow is drawn first, one pixel right and down, so the main text sits on
				// top of it.
				if (DropShadowColor != FontColor)
					spriteBatch.DrawString(this.LegendFont, text, new Vector2(textTopLeft.X + 1, textTopLeft.Y + 1), DropShadowColor);

				spriteBatch.DrawString(this.LegendFont, text, textTopLeft, FontColor);

				xOfCurrentEntry += (int)sizeOfText.X;
			}
		}
	}
}
