/*
 * Builds the game's credits as an ordered sequence of pages, each pairing a background texture
 * with a callback that draws that page's text and images at fixed coordinates. The constructor
 * registers the pages with the base sequence screen, closes registration and turns on the buy-now
 * option. LoadContent_DuringLoadingScreen fills the font and texture fields that every draw
 * callback reads, so drawing depends on that load having run first. Only the book page varies its
 * content, switching between two sets of lines depending on trial mode.
 */
using AlreVan.GameCommon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.BoardGames.BoardGameCommon;

namespace AlreVan.BoardGames.Hive
{
	/// <summary>
	/// Displays a sequence of text screen about the game's developers.
	/// </summary>
	public class HiveCreditsScreen : TextureAndCallbackSequenceScreen<HiveGameData, HiveGameSettings, HivePlayerData>
	{
		/// <summary>
		/// Static rather than instance, because the value is passed in the base constructor call,
		/// where instance fields are not yet available.
		/// </summary>
		private static string BG_MUSIC = HiveSound.MusicTransitionScreen.ToString();
		/// <summary>
		/// These fonts and textures stay null until LoadContent_DuringLoadingScreen runs; every
		/// Show callback draws with them without checking.
		/// </summary>
		private SpriteFont font;
		private SpriteFont font_small;
		private SpriteFont font_large;
		Texture2D alreVanLogo, gen42Logo, bookCover;

		public HiveCreditsScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game) : base(game, null, BG_MUSIC, true)
		{
			// Pages are registered in the order they are meant to appear; only this first page
			// uses the black background, and every later page uses the lobby background.
			AddTextureAndCallbacks("Textures/black_bg", ShowCreatedBy);
			AddTextureAndCallbacks("Textures/hive_lobby_bg", ShowAlphaTesters);
			AddTextureAndCallbacks("Textures/hive_lobby_bg", ShowCodeProps);
			AddTextureAndCallbacks("Textures/hive_lobby_bg", ShowSpecialThanks);
			AddTextureAndCallbacks("Textures/hive_lobby_bg", ShowBookOffer);
			AddTextureAndCallbacks("Textures/hive_lobby_bg", ShowCallToAction);

			// Called once, after all six pages have been added.
			DoneAddingTextures();

			// Because this is the "credits" screen, buy-now isn't inherently useless, so the developers want to give the player a chance to
			// buy the full game after they see this screen.
			this.EnableBuyNow = true;
		}

		public override void LoadContent_DuringLoadingScreen()
		{
			// The base load runs first, so inherited content is loaded along with the fields
			// below.
			base.LoadContent_DuringLoadingScreen();

			//Use a sans-serif default font
			font = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold24");
			font_small = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold20");
			font_large = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold32");
			// The two logos are drawn only by ShowCreatedBy, and the book cover only by
			// ShowBookOffer.
			alreVanLogo = MotiveUtil.LoadContent<Texture2D>("Textures/alrevan_logo_black_bg_870x370");
			gen42Logo = MotiveUtil.LoadContent<Texture2D>("Textures/fenmetia_logo_pin_trans");
			bookCover = MotiveUtil.LoadContent<Texture2D>("Textures/PlayHiveLikeAChampion");
		}

		/// <summary>
		/// Shows the first screen stating who created this.
		/// </summary>
		private void ShowCreatedBy(RelativeSpriteBatch relativeSpriteBatch)
		{
			// The heading sits at y 150 and the large title 40 pixels lower at 190; the body text
			// starts at 320, leaving room for the title.
			relativeSpriteBatch.DrawString(font, "Created By", new Vector2(250, 150), Color.White);
			relativeSpriteBatch.DrawString(font_large, "AlreVan Game Studios", new Vector2(150, 190), Color.White);

			// Five spaces indent each list entry under its heading; the same convention is used on
			// every page.
			string tab = "     ";
			string aboutText = "Developed by:\n" + tab + "- Alan Porter\n" + tab + "- Mark Ellis\n\n" +
				"Music by:\n" + tab + "- Paul Reed\n\n" +
				"Original board game by:\n" + tab + "- Peter Vance, Fenmetia Games\n";
			// The newlines in aboutText let one DrawString call draw the whole multi-line block.
			relativeSpriteBatch.DrawString(font, aboutText, new Vector2(130, 320), Color.White);

			// Draw logos on the right side at fixed positions
			relativeSpriteBatch.Draw(alreVanLogo, new Rectangle(640, 72, 510, 216), Color.White);
			// Destination rectangles set the drawn size directly, so each logo is scaled to
			// 510x216 or 250x250 whatever its source size.
			relativeSpriteBatch.Draw(gen42Logo, new Rectangle(770, 320, 250, 250), Color.White);
		}

		private void ShowAlphaTesters(RelativeSpriteBatch relativeSpriteBatch)
		{
			string tab = "     ";
			string aboutText = "Thank You to our noble Alpha Testers:\n" +
				tab + "- Tom Hale\n" +
				tab + "- Nick Avery\n" +
				tab + "- Peter Vance (designer of the Hive board game)\n" +
				tab + "- Owen Price\n" +
				tab + "- Ruth Lane\n" +
				tab + "- Ravi Nair\n" +
				tab + "- Luke Ford\n" +
				tab + "- Adam Stone\n" +
				tab + "- Jack Mills\n" + 
				tab + "- Henry James Cole\n" + 
				tab + "- Simon Ward\n" + 
				tab + "- Kyle Burton\n";
			// Drawn at a fixed position; a longer list would simply extend further down the
			// screen.
			relativeSpriteBatch.DrawString(font, aboutText, new Vector2(375, 255), Color.White);
		}

		private void ShowCodeProps(RelativeSpriteBatch relativeSpriteBatch)
		{
			string tab = "     ";
			string aboutText = "Uses modified version of Lumenforge's open source XNA 'Highscores2' code.\n\n" +
				"Thanks to Pixelwright for Guide Button texture http://artist.example/site/downloads.\n" +
				"\n" +
				"Unless otherwise attributed, sounds are from FreeSound.org under CC Sampling Plus 1.0\n" +
				"More SFX & Music from OpenGameArt & FreeSound.org:\n" +
				tab + "- You Lose: opengameart.org/content/arrow-hit-twang (CC-BY-3.0)\n" +
				tab + "- Draw/Tie: opengameart.org/content/ui-accept-or-forward (CC-BY-3.0) \n" +
				tab + "- Insect Movement: opengameart.org/content/sand-step-movement-sounds-yo-frankie (CC-BY-3.0)\n" +
				tab + "- Notification Bubble: freesound.org/people/Softsofa/sounds/124910/ (Attribution)\n" +
				tab + "- Pause: freesound.org/people/LoudWAV/sounds/34240/ (Attribution)\n" +
				"\n" + "For more licensing info, see http://alrevangamestudios.example/hive";
			// This page uses the small font, since its lines are the longest of any page.
			relativeSpriteBatch.DrawString(font_small, aboutText, new Vector2(175, 255), Color.White);
		}

		private void ShowSpecialThanks(RelativeSpriteBatch relativeSpriteBatch)
		{
			string tab = "     ";
			string aboutText = "Special Thanks to:\n" +
				tab + "- Peter Vance for giving us the opportunity to port his great board game!\n" +
				tab + "- Neil Baxter: creator of Escape Goat, Soulcaster, Soulcaster II (on XBLIG/PC)\n" +
				tab + "- Ethan Moss of @IronReaverGames: maker of Spectrangle 360 (on XBLIG)\n" +
				tab + "- the Hive Community for teaching us the true depth of this game\n" +
				tab + "- Glen Harper for schooling me at Hive\n" +
				tab + "- Nightjar for teaching me Rule #1\n" +
				tab + "- the BoardGameGeek (BGG) community\n" +
				tab + "- the XBLIG -community\n" +
				tab + "- Laura Finch and Emma Lind - for their endless patience and support\n";
			// Placed at x 275, so the centred look depends on the current line lengths.
			relativeSpriteBatch.DrawString(font, aboutText, new Vector2(275, 285), Color.White);
		}

		private void ShowBookOffer(RelativeSpriteBatch relativeSpriteBatch)
		{
			// Shared by the text and the book cover, so both start on the same row.
			int yPos = 255;

			string tab = "     ";
			var promoText = "AI heavily influenced by Glen Harper\n2011 Hive World Champion and author\nof 'Play Hive Like a Champion'\n\nGlen has offered a special discount on his book for all\nHive Xbox players!";

			// Both branches append the same number of lines, so the text block has the same height
			// whichever branch runs; trial mode only swaps each link line for a bracketed notice.
			if (GuideUtil.IsTrialMode)
			{
				promoText += "\n\nPDF VERSION: $11.99 - now only $1.99!";
				promoText += "\n" + tab + "[Buy the full Xbox game to unlock discount-code!]";
				promoText += "\nPRINT VERSION: was $21.95 - 20% off! - now only $17.56";
				promoText += "\n" + tab + "[Buy the full Xbox game to unlock discount-code!]";
			}
			else
			{
				promoText += "\n\nPDF VERSION: $11.99 - now only $1.99!";
				promoText += "\n" + tab + "http://bit.ly/Tz6kN1";
				promoText += "\nPRINT VERSION: was $21.95 - 20% off! - now only $17.56";
				promoText += "\n" + tab + "http://bit.ly/Tz86hc";
			}
			relativeSpriteBatch.DrawString(font, promoText, new Vector2(175, yPos), Color.White);

			// Draw book cover at the right edge of the title-safe area
			int rightPadding = 35;
			// Anchors the cover to the title-safe area rather than the full screen, so it stays
			// visible on displays that crop their edges.
			Rectangle titleSafeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();
			// The cover is drawn at its native size with its right edge 35 pixels inside the safe
			// area; for example, with X 64, Width 1152 and a 300-pixel cover, x = 64 + (1152 -
			// 300) - 35 = 881, which puts the right edge at 1181.
			Rectangle bookDestinationRect = new Rectangle(titleSafeArea.X+(titleSafeArea.Width-bookCover.Width)-rightPadding, yPos, bookCover.Width, bookCover.Height);
			relativeSpriteBatch.Draw(bookCover, bookDestinationRect, Color.White);
		}

		private void ShowCallToAction(RelativeSpriteBatch relativeSpriteBatch)
		{
			// Three lines of text starting at y 255, which ends above the heading drawn at y 375.
			string aboutText = "Get behind-the-scenes info, be\nnotified of updates, & be the first\nto get sneak peeks of our new games!";
			relativeSpriteBatch.DrawString(font, aboutText, new Vector2(375, 255), Color.White);

			string websiteStr = "AlreVanGameStudios.example";
			string youtubeStr = "youtube.com/user/ExampleDeveloper";
			string twitterStr = "twitter.com/alrevangames";

			// Custom colours for two of the links, with the middle link drawn in red; the three
			// links are spaced 50 pixels apart at 410, 460 and 510.
			Color websiteColor = new Color(128, 255, 128);
			Color twitterColor = new Color(51, 204, 255);
			relativeSpriteBatch.DrawString(font, "Save these links!", new Vector2(375, 375), Color.White);
			relativeSpriteBatch.DrawString(font, websiteStr, new Vector2(375, 410), websiteColor);
			relativeSpriteBatch.DrawString(font, youtubeStr, new Vector2(375, 460), Color.Red);
			relativeSpriteBatch.DrawString(font, twitterStr, new Vector2(375, 510), twitterColor);
		}

	}//end class HiveCreditsScreen
}
