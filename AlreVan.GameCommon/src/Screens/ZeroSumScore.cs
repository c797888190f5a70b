using System;
using System.Linq;
using Highscores2;

namespace AlreVan.GameCommon.Screens
{
    /// <summary>
    /// One gamer's record of wins, draws and losses in one game type, kept as a single Highscore:
    /// Statistic holds "wins-draws-losses" (so a plain Highscore read back from storage can be
    /// re-created as a ZeroSumScore) and Score counts 2 for a win and 1 for a draw.
    /// </summary>
    public class ZeroSumScore : Highscore
    {
        public enum ZeroSumOutcome { Won, Lost, Tied }

        public int Wins { get; private set; }
        public int Draws { get; private set; }
        public int Losses { get; private set; }

        public ZeroSumScore()
        {
        }

        public ZeroSumScore(Highscore highscore)
            : base(highscore)
        {
            string[] record = (Statistic ?? "").Split('-');
            int wins, draws, losses;
            if (record.Length == 3 && int.TryParse(record[0], out wins) && int.TryParse(record[1], out draws) && int.TryParse(record[2], out losses))
            {
                Wins = wins;
                Draws = draws;
                Losses = losses;
            }
        }

        /// <summary>
        /// Adds the outcome to the gamer's record for the game type (a null gamertag, a guest, has
        /// one shared record). With saveNow the scores are saved at once; otherwise the caller saves.
        /// </summary>
        public static void RecordScore(DateTime date, string gamerTag, string gameType, ZeroSumOutcome outcome, string note, bool saveNow)
        {
            Storage storage = Storage.Instance;
            Highscore previous = storage.QueryHighscores(null, gameType, null, null, int.MaxValue).FirstOrDefault(h => h.Gamertag == gamerTag);
            ZeroSumScore score = previous == null ? new ZeroSumScore() { Gamertag = gamerTag, Gametype = gameType } : new ZeroSumScore(previous);
            if (previous != null)
                storage.RemoveHighscore(previous);

            switch (outcome)
            {
                case ZeroSumOutcome.Won: score.Wins++; break;
                case ZeroSumOutcome.Lost: score.Losses++; break;
                default: score.Draws++; break;
            }
            score.Date = date;
            score.Note = note;
            score.Score = 2 * score.Wins + score.Draws;
            score.Statistic = score.Wins + "-" + score.Draws + "-" + score.Losses;
            storage.AddHighscore(score);

            if (saveNow)
                storage.StartSaving();
        }
    }
}
