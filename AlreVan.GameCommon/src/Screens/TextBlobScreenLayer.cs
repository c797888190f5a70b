using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using AlreVan.GameCommon;

using Microsoft.Xna.Framework.Content;

namespace AlreVan.GameCommon.Screens
{
   /// <summary>
   /// A Screen focussed on displaying dialogue etc.
   /// </summary>
   public class TextBlobScreenLayer : ScreenLayer
   {
      /// <summary>
      /// Changing this re-wraps the message, because the wrap width is taken from the rectangle's
      /// width minus padding and border on both sides.
      /// </summary>
      private Rectangle _boundingRectangle = new Rectangle();
      private string _message = "";

      public int BorderSize = 1;
      public Color BorderColor = Color.White;
      public Color BackgroundColor = Color.Black;
      public Color TextColor = Color.White;
      public int Padding = 5;
      public float Opacity = 1f;
      private int _width = 400;

      private List<string> stringLines = new List<string>();

      private SpriteFont _spriteFont;
      private Texture2D _pixelTexture;

      /// <summary>
      /// Set once the first instance has loaded content, so every instance built after that loads
      /// its font and texture in the constructor.
      /// </summary>
      private static bool _safeToLoadContent;


      // ===============================================
      // Public Methods
      // ===============================================
      public TextBlobScreenLayer(IScreen screen)
         : base(screen)
      {
         // The first instance waits for the loading screen to call
         // LoadContent_DuringLoadingScreen; later ones load right away because this flag is
         // static.
         if (_safeToLoadContent)
         {
            LoadContent_DuringLoadingScreen();
         }
      }

      public TextBlobScreenLayer(IScreen screen, string message) : this(screen)
      {
         this.Message = message;
      }


      public Rectangle BoundingRectangle
      {
         get { return _boundingRectangle; }
         set
         {
            this._boundingRectangle = value;
            RecalculateLayout();
         }
      }

      public string Message
      {
         get { return _message; }
         set
         {
            this._message = value;
            RecalculateLayout();
         }
      }

      public int Width
      {
         get { return _width; }
         set { _width = value; }
      }

      /// <summary>
      /// Includes padding plus border on top and bottom, then each wrapped line's measured height.
      /// With Padding 5 and BorderSize 1, two 30px lines give 12 + 60 = 72.
      /// </summary>
      public int HeightOfText { get; private set; }


      public override void LoadContent_DuringLoadingScreen()
      {
         base.LoadContent_DuringLoadingScreen();

         _pixelTexture = new Texture2D(GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
         _pixelTexture.SetData<Color>(new Color[] { Color.White });
         _spriteFont = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold24");
         RecalculateLayout();
         _safeToLoadContent = true;
      }

      /// <summary>
      /// Does nothing but clear the lines until the font is loaded; LoadContent_DuringLoadingScreen
      /// calls it again so that setters used before that point still take effect.
      /// </summary>
      public void RecalculateLayout()
      {
         //clear the stringlines
         stringLines.Clear();

         if (_spriteFont != null)
         {
            int textLeft = Padding;
            textLeft += BorderSize;

            // Starts at the top and bottom inset. With Padding 5 and BorderSize 1 this is 12.
            HeightOfText = 2 * textLeft;

            // A narrow or empty BoundingRectangle can make this zero or negative. Every line then
            // falls through to the one-character fallback below, so the loop still ends.
            int wrapWidth = BoundingRectangle.Width - 2 * textLeft;

            //split message into words
            string restOfMessage = this.Message.Trim(); //we'll be trimming from the strings as we go along
            // Trim only strips the ends, so a leading newline can be here only if it came after a
            // leading space. The added space keeps that newline as the end of a first line.
            if (restOfMessage.Length > 0 && restOfMessage[0] == '\n')
            {
               //if the message starts with a newline, add a space at the beginning so we get it on the first line of our output
               restOfMessage = " " + restOfMessage;
            }
            while (restOfMessage.Length > 0)
            {
               //sanitizedString always starts at the beginning of restOfMessage.
               string sanitizedString = restOfMessage;
               if (sanitizedString.Length > 0 && sanitizedString[0] == '\n')
               {
                  //if the string begins with a newline (for a double newline) trim off the newline.
                  sanitizedString = sanitizedString.Substring(1);  //remove the newline character
                  restOfMessage = restOfMessage.Substring(1);  //remove the newline character
               }
               int newlineIndex = sanitizedString.IndexOf("\n");  //this won't do anything if they started us off with a new line
               if (newlineIndex == 0)
               {
                  //if the first character is a newline, just make the sanitized string a space (almost like a blank line)
                  sanitizedString = " ";
               }
               else if (newlineIndex != -1)
               {
                  //if there is a newline somewhere along the way here, sanitizedString becomes everything up to and not including the first newline.
                  sanitizedString = sanitizedString.Substring(0, newlineIndex);
               }
               // Backs off one word at a time from the right until the text fits. Spaces are the
               // only break points.
               while (_spriteFont.MeasureString(sanitizedString).X > wrapWidth && sanitizedString.Length > 0)
               {
                  int lastSpaceIndex = sanitizedString.LastIndexOf(" ");
                  if (lastSpaceIndex == -1) //this happens if there are no spaces.
                  {
                     //just return empty for now.  We'll add the whole word after the while loop
                     sanitizedString = "";
                  }
                  else
                  {
                     sanitizedString = sanitizedString.Substring(0, lastSpaceIndex);
                  }
               }
               // Falls back to cutting characters from the whole rest of the message, so one long
               // word is split across lines.
               if (sanitizedString.Length == 0) //this only happens when there's a long word at the start of sanitizedString
               {
                  sanitizedString = restOfMessage;
                  while (_spriteFont.MeasureString(sanitizedString).X > wrapWidth && sanitizedString.Length > 0) //in case it's still too long
                  {
                     sanitizedString = sanitizedString.Substring(0, sanitizedString.Length - 1);
                  }
               }
               // Makes sure each pass takes at least one character, so the outer loop always moves
               // forward.
               if (sanitizedString.Length == 0) //just in case we end up with the empty string we didn't intend...
               {
                  sanitizedString = restOfMessage.Substring(0, 1);
               }
               stringLines.Add(sanitizedString);
               HeightOfText += (int)_spriteFont.MeasureString(sanitizedString).Y;

               if (restOfMessage.Length > sanitizedString.Length)
               {
                  // Drops only the spaces that lead the next line. A newline stays so the next
                  // pass can see it as a line break.
                  restOfMessage = restOfMessage.Substring(sanitizedString.Length).TrimStart(new char[] { ' ' });
               }
               else
               {
                  restOfMessage = "";
               }
            }
         }
      }

      public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
      {
         base.Draw(gameTime, spriteBatch);

         // The full width comes from BoundingRectangle, and Width is overwritten with it while
         // drawing.
         Draw(BoundingRectangle.X, BoundingRectangle.Y, BoundingRectangle.Width, Padding, spriteBatch, _spriteFont);
      }

      #region Private methods

      /// <summary>
      /// Draws the lines one after another without limiting them to the rectangle's height. Text
      /// taller than BoundingRectangle runs past the bottom.
      /// </summary>
      public void Draw(int xOffset, int yOffset, int fullWidth, int padding, RelativeSpriteBatch spriteBatch, SpriteFont spriteFont)
      {
         MotiveUtil.DrawBorder(spriteBatch, BoundingRectangle, BorderSize, BorderColor);

         Rectangle innerRect = new Rectangle(xOffset + BorderSize, yOffset + BorderSize,
            fullWidth - 2 * BorderSize, BoundingRectangle.Height - 2 * BorderSize);
         // The white 1x1 texture is tinted by the colour. Multiplying by Opacity fades the
         // premultiplied colour, alpha included.
         spriteBatch.Draw(_pixelTexture, innerRect, BackgroundColor * Opacity);

         Width = fullWidth;

         padding += BorderSize;
         foreach (string str in stringLines)
         {
            DrawString(spriteBatch, spriteFont, str, xOffset + padding, yOffset + padding, Opacity);
            yOffset += (int)spriteFont.MeasureString(str).Y;
         }
      }

      public void DrawString(SpriteBatch spriteBatch, SpriteFont spriteFont, string strToDraw, int x, int y, float opacity)
      {
         spriteBatch.DrawString(spriteFont, strToDraw, new Vector2(x, y), TextColor * opacity);
      }

      #endregion
   }

}
