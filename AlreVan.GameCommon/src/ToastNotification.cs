using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// A toast message box whose text is wrapped to the given width and that fades out over its
    /// last second; a manager calls the parameterized Draw after everything else.
    /// </summary>
    public class ToastNotification : DrawableGameComponent
    {

        public String Message {
            get;
            set;
        }

        public bool HasAppeared { get; set; }

        public int TotalDurationInMilliseconds { get; set; }

        public int RemainingMilliseconds { get; set; }

        String _iconPath;

        Texture2D _boxBackgroundTexture;

        public int Width {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public int Height { get; private set; }

        public int BorderSize = 5;
        public Color BorderColor = Color.FromNonPremultiplied(255, 255, 255, 191);
        public Color BackgroundColor = Color.FromNonPremultiplied(255, 255, 255, 191);
        public Color TextColor = Color.Black;

        private int _width = 400;

        List<String> stringLines = new List<string>();

        bool updated;

        public ToastNotification(Game game, String message, int durationInMilliseconds, String iconPath) : base(game)
        {
            Message = message;
            _iconPath = iconPath;
            TotalDurationInMilliseconds = durationInMilliseconds;
            RemainingMilliseconds = durationInMilliseconds;
            HasAppeared = false;
            Height = 0;

            // Initialize is called from the constructor so LoadContent runs before the component
            // is added to a game.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            _boxBackgroundTexture = new Texture2D(GraphicsDevice, 1, 1);
            _boxBackgroundTexture.SetData(new Color[] { BackgroundColor });
        }

        /// <summary>
        /// The toast's texture goes with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _boxBackgroundTexture != null)
                _boxBackgroundTexture.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rewraps Message into stringLines and recomputes Height; BorderSize is added to the
        /// padding, so padding 10 with border 5 gives 15 on each side and a line width of fullWidth
        /// minus 30.
        /// </summary>
        public void Update(int fullWidth, int padding, SpriteFont spriteFont)
        {
            stringLines.Clear();

            padding += BorderSize;

            // Must initialize the height big enough to account for the paddings
            Height = 2 * padding;

            // Width of the string that we are allowed to use to draw
            int stringMaxWidth = fullWidth - (2 * padding);

            String remainingMessage = Message.Trim();

            // A message starting with a newline gets a leading space so the loop below turns it
            // into a blank first line instead of dropping it.
            if ( remainingMessage.Length > 0 && remainingMessage[0] == '\n')
            {
                remainingMessage = " " + remainingMessage;
            }

            // Each pass consumes at least one character, so the loop always ends.
            while (remainingMessage.Length > 0)
            {
                String line = remainingMessage;
                if (line.Length > 0 && line[0] == '\n')
                {
                    line = line.Substring(1);
                    remainingMessage = remainingMessage.Substring(1);
                }

                int newLineLocation = line.IndexOf("\n");
                // edge case if we ARE actually on a new line we want to make it a blank line
                // otherwise other code breaks, so we make this a space " " since making it ""
                // would cause an infinite loop
                if (newLineLocation == 0)
                {
                    line = " ";
                }
                else if (newLineLocation != -1)
                {
                    line = line.Substring(0, newLineLocation);
                }
                // This is the magic loop to break the string into lines that fit into the bounding box
                while (spriteFont.MeasureString(line).X > stringMaxWidth && line.Length > 0)
                {
                    // Remove latest word
                    int lastSpaceIndex = line.LastIndexOf(" ");
                    if (lastSpaceIndex == -1)
                    {
                        line = "";
                    }
                    else
                    {
                        line = line.Substring(0, lastSpaceIndex);
                    }
                }
                // With no whole word fitting, the text is cut one character at a time, starting
                // from the remaining message rather than the current line, so the search can run
                // past a newline.
                if (line.Length == 0)
                {
                    /* if there was no space we will need to chop
                     * a piece off the word for the string to fit in the width */
                    line = remainingMessage;
                    while (spriteFont.MeasureString(line).X > stringMaxWidth && line.Length > 0)
                    {
                        // Remove latest letter
                        line = line.Substring(0, line.Length - 1);
                    }
                    // A width too small for even one character still takes one, so the loop keeps
                    // progressing.
                    if (line.Length == 0)
                    {
                        // hemmed hawwed, if we can't get any bigger than 0,
                        // we're gonna have to just make it 1
                        // which may overstep the box's boundaries
                        line = remainingMessage.Substring(0, 1);
                    }
                }
                stringLines.Add(line);

                Height += (int)spriteFont.MeasureString(line).Y;
                if (remainingMessage.Length > line.Length)
                {
                    // Spaces left at the start of the next line after a word break are dropped;
                    // newlines are kept so the next pass sees them.
                    remainingMessage = remainingMessage.Substring(line.Length).TrimStart(new char[] { ' ' });
                }
                else
                {
                    remainingMessage = "";
                }
            }

            updated = true;
        }

        public override void Draw(GameTime gameTime)
        {
            // Notifications are always drawn last, so is handled
            // from the NotificationManager
        }

        public void Draw(int xOffset, int yOffset, int fullWidth, int padding, SpriteBatch spriteBatch, SpriteFont spriteFont)
        {
            // Lines are wrapped only once, with the first draw's width, padding and font; later
            // calls with different values reuse the old wrap until Update is called again.
            if (!updated)
            {
                Update(fullWidth, padding, spriteFont);
            }

            float opacity = GetOpacity();

            // Draw the BorderColor box
            Rectangle outerBox = new Rectangle(xOffset, yOffset, fullWidth, Height);
            // The border is the full box tinted BorderColor; the inner box drawn over it leaves a
            // BorderSize-wide frame.
            spriteBatch.Draw(_boxBackgroundTexture, outerBox, BorderColor * opacity);
            // Draw the BackgroundColor box
            Rectangle innerBox = new Rectangle(xOffset + BorderSize, yOffset + BorderSize, fullWidth - 2 * BorderSize, Height - 2 * BorderSize);
            spriteBatch.Draw(_boxBackgroundTexture, innerBox, BackgroundColor * opacity);

            Width = fullWidth;

            padding += BorderSize;

            // Draw Message String
            foreach (String stringLine in stringLines)
            {
                DrawString(spriteBatch, spriteFont, stringLine, xOffset + padding, yOffset + padding, opacity);
                yOffset += (int)spriteFont.MeasureString(stringLine).Y;
            }
        }

        public void DrawString(SpriteBatch spriteBatch, SpriteFont spriteFont, String strToDraw, int x, int y, float opacity)
        {
            spriteBatch.DrawString(spriteFont, strToDraw, new Vector2(x, y), TextColor * opacity);
        }

        /// <summary>
        /// Toasts longer than one second fade linearly over their last 1000 ms: 250 ms left gives
        /// 0.25. Shorter toasts never fade, and a negative time left gives a negative opacity.
        /// </summary>
        private float GetOpacity()
        {
            float opacity = 1f;
            if (TotalDurationInMilliseconds > 1000
                && RemainingMilliseconds <= 1000)
            {
                opacity = RemainingMilliseconds / 1000f;
            }

            return opacity;
        }
    }
}
