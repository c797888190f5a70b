using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Highscores2;

namespace AlreVan.GameCommon.Screens
{
    /// <summary>
    /// A particular type of highscore screen that you can use for games where
    /// you might not win, and therefore we want to track the Wins/Draws/Losses
    /// and not worry about a Score (scores, unless you want them, don't really
    /// jibe with games where you can win on it)
    /// </summary>
    /// <typeparam name="TGameData"></typeparam>
    /// <typeparam name="TGameSettings"></typeparam>
    /// <typeparam name="TPlayerData"></typeparam>
    /// <typeparam name="TBackgroundLayer"></typeparam>
    public class ZeroSumHighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        : HighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        /// <summary>
        /// Hides the base field with the more specific screen type; the base field still holds the
        /// same screen.
        /// </summary>
        public ZeroSumHighScoreScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> _highScoreScreen;

        public ZeroSumHighScoreScreenLayer(ZeroSumHighScoreScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> highScoreScreen)
            : base(highScoreScreen)
        {
            _highScoreScreen = highScoreScreen;
        }

        public override void BuildHighscoreTexts()
        {
            _highScoreText.Clear();

            Highscore[] highscores = Storage.Instance.QueryHighscores(
                null,
                GametypeFilter == -1 ? null : _highScoreScreen.Gametypes[GametypeFilter],
                null,
                null,
                20
            );

            string gameTitle = GametypeFilter == -1 ? "All Highscores" : _highScoreScreen.Gametypes[GametypeFilter] + " Highscores";

            // calculations for the game title display
            Vector2 titleLength = Font.MeasureString(gameTitle);
            int screenWidth = GameBase.GraphicsDevice.Viewport.Width;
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
                _highScoreText.Add(new Text(new Vector2(topLeft.X, titleHeight), noScores, InactiveFontColor));
                return; // back out early since there are no scores here.
            }

            // draw the highscore table for this song.
            for (int i = 0; i < highscores.Length && i < MAX_SCORES_THAT_FIT_ON_PAGE; i++)
            {
                ZeroSumScore highscore;
                // Entries from storage may be plain Highscore objects; these are converted rather
                // than skipped.
                try
                {
                    highscore = (ZeroSumScore)highscores[i];
                }
                catch (InvalidCastException e)
                {
                    Logger.log(LogLevel.INFO, "Weird. A ZeroSumScore was instantiated as a Highscore somewhere. Will re-create it correctly. Exception was: " + e.Message);
                    highscore = new ZeroSumScore(highscores[i]);
                }

                int yDistance = 35 + (20 * i);
                int y = (int)topLeft.Y + yDistance;

                _highScoreText.Add(new Text(new Vector2(topLeft.X, y), highscore.Date.ToShortDateString(), FontColor)); //date
                string gamertag = highscore.Gamertag == null ? "[Various Guests]" : highscore.Gamertag;
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 180, y), gamertag, FontColor)); // gamertag
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 480, y), highscore.Gametype, FontColor));
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 750, y), highscore.Score.ToString(), FontColor)); // score

                // Shown as wins-draws-losses, e.g. 5-2-1.
                string record = highscore.Wins + "-" + highscore.Draws + "-" + highscore.Losses;
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 860, y), record, FontColor));
                // The note column starts further right than in the base layout to leave space for
                // the record.
                _highScoreText.Add(new Text(new Vector2(topLeft.X + 935, y), highscore.Note, FontColor));
            }
        }
    }
}
