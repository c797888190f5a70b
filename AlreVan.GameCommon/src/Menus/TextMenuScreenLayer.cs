/*
 * Menu layer whose options are text entries, drawn with one font normally and with a second font
 * while hovered. CreateOption appends options one at a time, and CreateFromTextAndHandlers
 * replaces them all from a dictionary. Both build TextMenuOption objects, which DrawOption depends
 * on.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Menus
{
	public class TextMenuScreenLayer : MenuScreenLayer
	{
		SpriteFont font, hoveredFont;
		public TextMenuScreenLayer(IScreen Screen)
			: base(Screen)
		{
		}

		public override void LoadContent_DuringLoadingScreen()
		{
			base.LoadContent_DuringLoadingScreen();
			this.font = MotiveUtil.LoadContent<SpriteFont> (GameBase.Settings.MENUFONT);
			this.hoveredFont = MotiveUtil.LoadContent<SpriteFont> (GameBase.Settings.MENUFONTSELECTED);
			this.hoveredFont.Spacing = -10;
		}

		public void CreateOption(string text, MenuOption.OnSelected onSelectedDelegate, bool Enabled)
		{
			this.AddMenuOption(new TextMenuOption(text, onSelectedDelegate, Enabled));
		}

		public void CreateFromTextAndHandlers(Dictionary<string, MenuOption.OnSelected> textItemsAndHandlers)
		{
			Logger.log(LogLevel.WARNING, "Used CreateFromTextAndHandlers to make a menu.  This does not guarantee ordering of options, please use calls to CreateOption instead.");
			List<MenuOption> options = new List<MenuOption>(textItemsAndHandlers.Keys.Count);
			foreach ( string text in textItemsAndHandlers.Keys )
			{
				MenuOption.OnSelected onSelectedDelegate = textItemsAndHandlers [text];
				options.Add(new TextMenuOption(text, onSelectedDelegate, true));
			}
			// Replaces any existing options rather than appending, and every option created here
			// is enabled.
			this.SetMenuOptions(options);
		}

		protected override void DrawOption(MenuOption option, RelativeSpriteBatch spriteBatch, Rectangle boundingRectangle)
		{
			// The cast throws for any option that is not a TextMenuOption, so options added
			// through other routes must also be of that type.
			TextMenuOption textOption = (TextMenuOption)option;
			if ( textOption.IsHovered )
			{
				textOption.Draw(spriteBatch, boundingRectangle, this.hoveredFont);
			} else
			{
				textOption.Draw(spriteBatch, boundingRectangle, this.font);
			}

		}
	}


}
