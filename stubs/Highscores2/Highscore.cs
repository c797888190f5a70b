// Replacement for the outside library Highscores2: one recorded score, and the event delegates of its
// Storage and XnaNetwork.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Highscores2
{
    public class Highscore
    {
        public Highscore()
        {
        }

        /// <summary>Copies every field of another score (e.g. to re-create it as a subclass).</summary>
        protected Highscore(Highscore other)
        {
            Date = other.Date;
            Gamertag = other.Gamertag;
            Gametype = other.Gametype;
            Score = other.Score;
            Statistic = other.Statistic;
            Note = other.Note;
        }

        public DateTime Date { get; set; }

        /// <summary>Null when the score belongs to no signed-in gamer.</summary>
        public string Gamertag { get; set; }
        public string Gametype { get; set; }
        public int Score { get; set; }

        /// <summary>Free text a game may keep beside the score.</summary>
        public string Statistic { get; set; }
        public string Note { get; set; }
    }

    public class HighscoreEventArgs : EventArgs
    {
        public HighscoreEventArgs(Highscore highscore)
        {
            Highscore = highscore;
        }

        public Highscore Highscore { get; }
    }

    public class GamerEventArgs : EventArgs
    {
        public GamerEventArgs(Gamer gamer)
        {
            Gamer = gamer;
        }

        public Gamer Gamer { get; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);
    public delegate void SessionEstablishedHandler(object sender, EventArgs e);
    public delegate void GamerEventHandler(object sender, GamerEventArgs e);
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
