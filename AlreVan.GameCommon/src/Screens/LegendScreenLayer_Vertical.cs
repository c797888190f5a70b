using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Screens
{
	public class LegendScreenLayer_Vertical : LegendScreenLayer
	{
		/// <summary>
		/// The amount of space to add above/below each entry to pad the visuals out a bit.
		/// </summary>
		public int VerticalPaddingBetweenEntries { get; set; }

		private int totalHeight = 0;
		protected int widestEntry = 0;


		/// <summary>
		/// Gets or sets the location of a corner of the LegendScreenLayer_Vertical. The "CornerIsAt" 
		/// variable will specify what corner this is in relation to the screen. By default, the CornerIsAt 
		/// variable is set to TopLeft, so CornerLocation is supposed to be interpreted as the TopLeft location 
		/// of the LegendScreenLayer_Vertical.
		/// </summary>
		public Vector2 CornerLocation { get; set; }
		/// <summary>
		/// Specifies what corner the given "CornerLocation" is in regards to the screen. By default, the CornerIsAt 
		/// variable is set to TopLeft, so CornerLocation is supposed to be interpreted as the TopLeft location 
		/// of the LegendScreenLayer_Vertical.
		/// </summary>
		public Direction CornerIsAt { get; set; }


		public LegendScreenLayer_Vertical(IScreen screen)
			: this(screen, true)
		{ }

		public LegendScreenLayer_Vertical(IScreen screen, bool useSmallButtons)
			: base(screen, useSmallButtons)
		{
			VerticalPaddingBetweenEntries = 10;
			totalHeight = 0;

			CornerLocation = new Vector2(0, 0);
			CornerIsAt = Direction.TopLeft;
		}


		public override void ClearEntries()
		{
			base.ClearEntries();

			totalHeight = 0;
			widestEntry = 0;
		}


		/// <summary>
		/// This will check to see if there are any new Key-Value pairs to calculate the size of and to add to the width/height of the legend!
		/// </summary>
		public override void AssureSizesAreCalculated()
		{
			if (!ContentHasBeenLoaded())
				return;

			// Sizes are only ever appended. Entries changed in place, rather than added, are not
			// measured again until ClearEntries runs.
			if (legendEntries.Count <= entrySizes.Count)
				return; // we have enough entry sizes in our memory right now, return!

			KeyValuePair<int, string>[] arrayOfLegendEntries = legendEntries.ToArray();
			// Only the newly added entries are measured, starting from the first index that has no
			// size yet.
			for (int i = entrySizes.Count; i < legendEntries.Count; ++i)
			{
				KeyValuePair<int, string> entry = arrayOfLegendEntries[i];

				int button = entry.Key;
				string str = entry.Value;

				Vector2 entrySize = new Vector2();

				Vector2 textMeasurements = LegendFont.MeasureString(str);

				// the entry width will just be the width of the input label + horizontal padding + width of the downsized X button image
				entrySize.X = textureByButton[button].Width + H_PADDING_BETWEEN_PIC_AND_TEXT + textMeasurements.X;

				// the entry height will just be the same as the tallest string - each entry only has 2 glyphs in it (a button and a descriptor)
				entrySize.Y = (int)Math.Max(textureByButton[button].Height, textMeasurements.Y);

				entrySizes.Add(entrySize);

				// total up the width/height
				tallestEntry = (int)Math.Max(entrySize.Y, tallestEntry);
				widestEntry = (int)Math.Max(entrySize.X, widestEntry);
			}

			// calculate out the totals here
			totalHeight = 0;
			// The total height is summed again from every entry; padding goes only between
			// entries, so 3 entries of height 20 with padding 10 give 80.
			foreach (Vector2 entrySize in entrySizes)
			{
				// The check uses totalHeight rather than the index, so leading zero-height entries
				// get no padding.
				if (totalHeight > 0)
					totalHeight += VerticalPaddingBetweenEntries;
				totalHeight += (int)(entrySize.Y);
			}
			
			legendBoundary.Height = totalHeight;
			legendBoundary.Width = widestEntry;

			// finally, position the legendBoundary based on the orientation "hint" we've been given!
			switch (CornerIsAt)
			{
				// Only BottomRight moves the box; every other corner value is treated as TopLeft.
				case Direction.BottomRight:
					legendBoundary.X = (int)(CornerLocation.X - legendBoundary.Width);
					legendBoundary.Y = (int)(CornerLocation.Y - legendBoundary.Height);
					break;

				case Direction.TopLeft:
				default:
					legendBoundary.X = (int)CornerLocation.X;
					legendBoundary.Y = (int)CornerLocation.Y;
					break;
			}
		}


		/// <summary>
		/// This will draw the legend onto the given sprite batch.
		/// </summary>
		/// <param name="gameTime"></param>
		/// <param name="spriteBatch"></param>
		public override void Draw( GameTime gameTime, RelativeSpriteBatch spriteBatch )
		{
			// see if there are any new/unloaded entries to worry about!
			AssureSizesAreCalculated();

			// If content is not loaded yet, entrySizes may be shorter than legendEntries, and
			// entrySizes[i] would throw.
			int xPos;
			int yPos = legendBoundary.Y;
			for (int i = 0; i < legendEntries.Count; ++i)
			{
				KeyValuePair<int, string> button_String_Combo = legendEntries[i];
				Vector2 entrySize = entrySizes[i];

				xPos = legendBoundary.X;

				// draw the button
				Texture2D button = textureByButton[button_String_Combo.Key];
				Vector2 buttonToDrawPos = new Vector2(xPos, yPos);
				// The button is centered vertically within its row height and rounded down to a
				// whole pixel.
				buttonToDrawPos.Y = (int)(buttonToDrawPos.Y + (int)Math.Floor((entrySize.Y - (button.Height)) / 2d));
				spriteBatch.Draw(
					button,
					buttonToDrawPos,
					Color.White);
				xPos += button.Width;
				xPos += H_PADDING_BETWEEN_PIC_AND_TEXT;

				// draw the string (give it some padding so that it's easier to read)
				Vector2 strMeasured = LegendFont.MeasureString(button_String_Combo.Value);
				Vector2 stringToDrawPos = new Vector2(xPos, yPos);
				stringToDrawPos.Y = (int)(stringToDrawPos.Y + (int)Math.Floor((entrySize.Y - strMeasured.Y) / 2d));
				// The shadow is drawn first, one pixel down and right, so the main text is drawn
				// over it. It is skipped when the shadow color equals the font color.
				if (DropShadowColor != FontColor)
					spriteBatch.DrawString(this.LegendFont, button_String_Combo.Value,
					new Vector2(stringToDrawPos.X + 1, stringToDrawPos.Y + 1),  //  position
					DropShadowColor);                                   //  color
				spriteBatch.DrawString(this.LegendFont, button_String_Combo.Value,
					stringToDrawPos,                                    //  position
					FontColor);                                         //  color

				// move to the next y position
				yPos += (int)entrySize.Y + VerticalPaddingBetweenEntries;
			}
		}
	}
}
