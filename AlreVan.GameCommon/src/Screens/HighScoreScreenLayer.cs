/*
 * Builds and draws a table of stored high scores for one game type, or for all of them.
 * GametypeFilter indexes the owning screen's Gametypes list. BuildHighscoreTexts queries storage
 * and turns each row into positioned Text entries in _highScoreText, and Draw paints that list
 * every frame with Font. LoadContent_DuringLoadingScreen must run before BuildHighscoreTexts,
 * because the title is measured with Font. Subclasses override BuildHighscoreTexts and reuse the
 * protected list, origin and page limit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Highscores2;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Screens;
using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon.Screens
{
    public class HighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        : ScreenLayer
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        private static Color DEFAULT_FONT_COLOR = Color.White;
        private static Color DEFAULT_INACTIVE_FONT_COLOR = Color.Gray;
        private static string DEFAULT_FONT = "Fonts/GillSansBold24";

        /// <summary>
        /// Typed reference to the owning screen, kept for its Gametypes names.
        /// </summary>
        public HighScoreScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> _highScoreScreen;

        public Color FontColor { get; set; }
        public Color InactiveFontColor { get; set; }
        /// <summary>
        /// A font assigned before loading is kept; only a null font is replaced by the default.
        /// </summary>
        public SpriteFont Font { get; set; }

        /// <summary>
        /// Table origin: the title row sits at y 250 and columns are offset from x 80.
        /// </summary>
        protected Vector2 topLeft = new Vector2(80, 250);
        protected List<Text> _highScoreText = new List<Text>();
        /// <summary>
        /// With rows 20 px apart, 16 rows span 320 px below the first row.
        /// </summary>
        protected const int MAX_SCORES_THAT_FIT_ON_PAGE = 16;

        /// <summary>
        /// Set this to -1 to see all games' highscores.
        /// Set it to an appropriate number to only show highscores for a particular Gametype.
        /// </summary>
        public int GametypeFilter = -1;

        public HighScoreScreenLayer(HighScoreScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> highScoreScreen)
            : base(highScoreScreen)
        {
            _highScoreScreen = highScoreScreen;
            _highScoreText = new List<Text>();
            // Colors are copied into each Text when it is built, so a change here shows only after
            // the next BuildHighscoreTexts.
            FontColor = DEFAULT_FONT_COLOR;
            InactiveFontColor = DEFAULT_INACTIVE_FONT_COLOR;
        }

        override public void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();

            if (Font == null)
            {
                Font = MotiveUtil.LoadContent<SpriteFont>(DEFAULT_FONT);
            }
        }

        virtual public void BuildHighscoreTexts()
        {
            // Clearing first makes each call rebuild the table instead of appending a second copy.
            _highScoreText.Clear();

            // Queries at most 20 results; only the first MAX_SCORES_THAT_FIT_ON_PAGE of them are
            // shown.
            Highscore[] highscores = Storage.Instance.QueryHighscores(
                null,
                GametypeFilter == -1 ? null : _highScoreScreen.Gametypes[GametypeFilter],
                null,
                null,
                20
            );

            // With a filter set, the title is that game type's name followed by " Highscores".
            string gameTitle = GametypeFilter == -1 ? "All Highscores" : _highScoreScreen.Gametypes[GametypeFilter] + " Highscores";

            // calculations for the game title display
            Vector2 titleLength = Font.MeasureString(gameTitle);
            int screenWidth = GameBase.GraphicsDevice.Viewport.Width;
            // Centers the title; a 1280 px viewport and a 400 px wide title give x 440.
            int titlePositionX = (int)((screenWidth - titleLength.X) / 2);

            // put in the name of this table as the first thing we'll draw
            _highScoreText.Add(new Text(
                new Vector2(titlePositionX, topLeft.Y),
                gameTitle));

            // if there are no scores, we later just draw "No scores yet..."
            if (highscores.Length == 0)
            {
                string noScores = "No scores yet... Go play! :D";
                int titleHeight = (int)topLeft.Y + 35;
                // Placed one row below the title in the inactive color.
                _highScoreText.Add(new Text(new Vector2(topLeft.X, titleHeight), noScores, InactiveFontColor));
                return; // back out early since there are no scores here.
            }

            // draw the highscore table for this song.
            for (int i = 0; i < highscores.Length && i < MAX_SCORES_THAT_FIT_ON_PAGE; i++)
            {
                Highscore highscore = highscores[i];

                // Row i sits 35 px below the title plus 20 px per row; row 3 is at 250 + 35 + 60 =
                // 345.
                int yDistance = 35 + (20 * i);
                int y = (int)topLeft.Y + yDistance;

                // Columns are fixed offsets from topLeft.X: date at 0, gamertag at +180, game type
                // at +480, score at +700, statistic at +820, note at +870.
                _highScoreText.Add(new Text(new Vector2(topLeft.X, y), highscore.Date.ToShortDateString(), FontColor)); //date
                // A null gamertag is shown as a guest label.
                string gamertag = highscore.Gamertag == null ? "[Various Guests]" : highscore.Gamertag;
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 180, y), gamertag, FontColor)); // gamertag
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 180, y), gamertag, FontColor));
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 480, y), highscore.Gametype, FontColor));
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 700, y), highscore.Score.ToString(), FontColor)); // score
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 820, y), highscore.Statistic.ToString(), FontColor)); // level
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 870, y), highscore.Note, FontColor));
            }
        }

        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            // Entries are drawn in list order, so the title is drawn first.
            foreach (Text TextBlip in _highScoreText)
            {
                // Null text is replaced in place with "[null]", so a missing Note is drawn as that
                // label instead of being passed to DrawString.
                if (TextBlip.Str == null)
                {
                    TextBlip.Str = "[null]";
                }
                spriteBatch.DrawString(Font, TextBlip.Str, TextBlip.Pos, TextBlip.Color);
            }

        }

    }
}
