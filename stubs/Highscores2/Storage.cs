// Replacement for the outside library Highscores2's score storage: keeps the scores in memory, queries them,
// and loads/saves them as Highscores.xml in the container "Highscores2" of the Storage stand-in
// (Microsoft.Xna.Framework.Storage). Loading and saving run at once on the calling thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
    public interface IScoreStorage
    {
        event EventHandler HighscoresChanged;
        event EventHandler LoadComplete;
        event EventHandler SaveComplete;
        event HighscoreEventHandler NewHighscoreFound;

        void StartLoading();
        StorageContainer GetStorageContainer();
        StorageDevice GetStorageDevice();
        bool PollDeviceContainer();
    }

    public sealed class Storage : IScoreStorage
    {
        private const string ContainerName = "Highscores2";
        private const string FileName = "Highscores.xml";
        private static Storage instance;
        private readonly List<Highscore> scores = new List<Highscore>();

        private Storage()
        {
        }

        public static Storage Instance
        {
            get { return instance ?? (instance = new Storage()); }
        }

        /// <summary>The game's score storage. Scores are kept for this machine, not per user.</summary>
        public static IScoreStorage Attach(Game game, bool ignoreUserData)
        {
            return Instance;
        }

        public event EventHandler HighscoresChanged;
        public event EventHandler LoadComplete;
        public event EventHandler SaveComplete;
        /// <summary>Raised for each score added.</summary>
        public event HighscoreEventHandler NewHighscoreFound;

        public void AddHighscore(Highscore highscore)
        {
            scores.Add(highscore);
            NewHighscoreFound?.Invoke(this, new HighscoreEventArgs(highscore));
            HighscoresChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool RemoveHighscore(Highscore highscore)
        {
            bool removed = scores.Remove(highscore);
            if (removed)
                HighscoresChanged?.Invoke(this, EventArgs.Empty);
            return removed;
        }

        /// <summary>
        /// The scores matching every filter that is not null (gamertag, game type, dates from/to inclusive),
        /// newest first (equal dates: higher score first), at most max of them.
        /// </summary>
        public Highscore[] QueryHighscores(string gamertag, string gametype, DateTime? from, DateTime? to, int max)
        {
            return scores
                .Where(h => (gamertag == null || h.Gamertag == gamertag) && (gametype == null || h.Gametype == gametype)
                    && (from == null || h.Date >= from) && (to == null || h.Date <= to))
                .OrderByDescending(h => h.Date).ThenByDescending(h => h.Score)
                .Take(max)
                .ToArray();
        }

        /// <summary>Replaces the kept scores with those saved in the container.</summary>
        public void StartLoading()
        {
            scores.Clear();
            using (StorageContainer container = GetStorageContainer())
            {
                if (container.FileExists(FileName))
                {
                    using (Stream stream = container.OpenFile(FileName, FileMode.Open))
                    {
                        foreach (XElement e in XDocument.Load(stream).Root.Elements("Highscore"))
                        {
                            scores.Add(new Highscore
                            {
                                Date = DateTime.Parse((string)e.Attribute("Date"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                                Gamertag = (string)e.Attribute("Gamertag"),
                                Gametype = (string)e.Attribute("Gametype"),
                                Score = (int)e.Attribute("Score"),
                                Statistic = (string)e.Attribute("Statistic"),
                                Note = (string)e.Attribute("Note")
                            });
                        }
                    }
                }
            }
            LoadComplete?.Invoke(this, EventArgs.Empty);
            HighscoresChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Writes all kept scores to the container.</summary>
        public void StartSaving()
        {
            XElement root = new XElement("Highscores",
                scores.Select(h => new XElement("Highscore",
                    new XAttribute("Date", h.Date.ToString("o", CultureInfo.InvariantCulture)),
                    h.Gamertag == null ? null : new XAttribute("Gamertag", h.Gamertag),
                    h.Gametype == null ? null : new XAttribute("Gametype", h.Gametype),
                    new XAttribute("Score", h.Score),
                    h.Statistic == null ? null : new XAttribute("Statistic", h.Statistic),
                    h.Note == null ? null : new XAttribute("Note", h.Note))));
            using (StorageContainer container = GetStorageContainer())
            using (Stream stream = container.CreateFile(FileName))
            {
                new XDocument(root).Save(stream);
            }
            SaveComplete?.Invoke(this, EventArgs.Empty);
        }

        public StorageContainer GetStorageContainer()
        {
            StorageDevice device = GetStorageDevice();
            return device.EndOpenContainer(device.BeginOpenContainer(ContainerName, null, null));
        }

        public StorageDevice GetStorageDevice()
        {
            return StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(null, null));
        }

        /// <summary>True when the device and its container can be used.</summary>
        public bool PollDeviceContainer()
        {
            return GetStorageDevice().IsConnected;
        }
    }
}
