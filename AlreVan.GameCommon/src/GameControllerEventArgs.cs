using System;

namespace AlreVan.GameCommon
{
    public class PauseToggledEventArgs : EventArgs
    {
        public bool IsPausedNow { get; private set; }
        public PauseToggledEventArgs(bool isPausedNow)
        {
            IsPausedNow = isPausedNow;
        }
    }

    /// <summary>
    /// GameFinished is false when the game ended before a result was reached.
    /// </summary>
    public class GameEndedArgs : EventArgs
    {
        public bool GameFinished { get; private set; }
        public GameEndedArgs(bool gameFinished)
        {
            GameFinished = gameFinished;
        }
    }

    public class GameAbortedArgs : EventArgs
    {
    }
}
