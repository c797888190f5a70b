/*
 * Runs a computer player's move search and publishes the chosen ply to other threads.
 * CalculateNextPlyAsynchronously clears NextPly, marks the controlled player's data as determining
 * a move, calls the subclass's CalculateNextPly, then stores the result and lowers that mark. A
 * reader that takes NextPlyLocker before reading NextPly therefore sees either null or a finished
 * ply. The force-kill and time-out flags each sit behind their own public lock object, so one
 * thread can set a flag while the search thread reads it.
 */
namespace AlreVan.BoardGames.BoardGameCommon.AI
{
    using System.Threading;
    using AlreVan.GameCommon;
    using Microsoft.Xna.Framework;

    public abstract class ComputerBoardGameAgent<P, GS, BGPD, PAT, BGC, BCPC, BGD, BT>
        where P : IPly
        where PAT : PlayerArmyType
        where BGPD : IBoardGamePlayerData, new()
        where BGC : BoardGameController<BGD, GS, BGPD, BT>
        where BCPC : BoardGamePlayerController<BGPD, BGC>
        where GS : IGameSettings, new()
        where BGD : IBoardGameGameData<GS, BGPD, BT>, new()
        where BT : IBoard, new()
    {
        protected BoardGamePlayerController<BGPD, BGC> BoardGamePlayerController;
        public IPly NextPly;
        private bool _wasForceKilled = false;
        private bool _hasTimedOut = false;
        public abstract P CalculateNextPly();

        public bool WasForceKilled
        {
            get
            {
                bool returnValue;
                // The lock keeps a write from the thread calling KillAsynchronousProcessing and a
                // read from the search thread from interleaving.
                lock (ForceKillLocker)
                {
                    returnValue = _wasForceKilled;
                }
                return returnValue;
            }
            set
            {
                lock (ForceKillLocker)
                {
                    _wasForceKilled = value;
                }
            }
        }

        protected bool HasTimedOut
        {
            get
            {
                bool returnValue;
                lock (TimeOutLocker)
                {
                    returnValue = _hasTimedOut;
                }
                return returnValue;
            }
            set
            {
                lock (TimeOutLocker)
                {
                    _hasTimedOut = value;
                }
            }
        }

        public readonly object NextPlyLocker = new object();
        public readonly object ForceKillLocker = new object();
        public readonly object TimeOutLocker = new object();

        public ComputerBoardGameAgent(BoardGamePlayerController<BGPD, BGC> boardGamePlayerController)
        {
            this.BoardGamePlayerController = boardGamePlayerController;
        }

        public virtual void CalculateNextPlyAsynchronously()
        {
            try
            {
                // NextPly is cleared before the search starts, so a reader that sees null knows
                // this run has no result ready yet.
                lock (NextPlyLocker)
                {
                    NextPly = null;
                }
                BGPD player = BoardGamePlayerController.Player.Data;
                player.IsDeterminingMove = true;
                P bestResult = CalculateNextPly();

                // The ply and the cleared flag are published under one lock, so a reader holding
                // NextPlyLocker never sees a new ply while the player still shows as determining a
                // move.
                lock (NextPlyLocker)
                {
                    NextPly = bestResult;
                    player = BoardGamePlayerController.Player.Data;
                    player.IsDeterminingMove = false;
                } 
            }
            catch (ThreadAbortException ex)
            {
                // On abort the partial search is discarded: NextPly stays null and the player is
                // no longer marked as determining a move. The runtime rethrows
                // ThreadAbortException after this block, and any other exception is not caught
                // here.
                lock (NextPlyLocker)
                {
                    NextPly = null;
                    BGPD player = BoardGamePlayerController.Player.Data;
                    player.IsDeterminingMove = false;
                }
                
                Logger.log( LogLevel.Full, "AI thread aborted: " + ex.Message );
            }
        } // end public virtual void CalculateNextPlyAsynchronously()

        public void KillAsynchronousProcessing()
        {
            // This only raises the flag. Nothing here interrupts the search thread, so stopping
            // depends on code that reads WasForceKilled.
            WasForceKilled = true;
        }
    }
}
