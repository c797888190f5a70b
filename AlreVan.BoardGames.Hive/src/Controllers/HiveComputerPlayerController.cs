/*
 * Runs the computer player's turn as a countdown followed by a background search. OnTurnStart
 * resets the countdown. Each Update subtracts the elapsed game time, and at zero it starts the
 * agent's CalculateNextPlyAsynchronously on its own thread. Later Updates poll until that thread
 * ends, then take the agent's NextPly under its lock, clear it, and pass it to the inherited
 * EnactPly. isWaitingForAgentThread is shared with the abort handler, which kills the agent only
 * while a search is running. SetAgent must be called before the first turn starts.
 */
using System;
using AlreVan.BoardGames.BoardGameCommon.AI;
using AlreVan.BoardGames.Hive.AI;
using AlreVan.GameCommon;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.Hive.GamePieces;
using System.Threading;
using FakeNunit = AlreVan.GameCommon.FakeNunit;

namespace AlreVan.BoardGames.Hive.Controllers
{
    public class HiveComputerPlayerController : HivePlayerController
    {
        private const double DELAY_TO_THINK_IN_MILLIS = 1000; //When AI is stuck, this is how long it approximately waits before letting just any move go through.
        
        public override bool IsHuman { get { return false; } }
        private Random _randGen = new Random();

        /// <summary>
        /// Counts down from DELAY_TO_THINK_IN_MILLIS in game time; it only decreases while no
        /// search thread is running.
        /// </summary>
        private double _millisecondsToWait;

        private HiveAiAgent _aiAgent;
        /// <summary>
        /// True from the moment the thread starts until an Update sees that it has ended.
        /// </summary>
        private bool isWaitingForAgentThread = false;
        private Thread PlyCalculatorThread;


        public HiveComputerPlayerController(IPlayer<HivePlayerData> player, HiveController gameController)
            : base(player, gameController)
        {
            //Clear logical gamer index because AI controlled player won't turn you just yet
            player.Data.LogicalGamerIndex = null;
            // On abort, the running search is killed and its ply is dropped through the
            // WasForceKilled check in Update.
            gameController.GameAborted += new EventHandler<GameAbortedArgs>(OnGameAborted);
        }
        public void SetAgent(HiveAiAgent hiveAgent)
        {
            this._aiAgent = hiveAgent;
        }

        public void OnGameAborted(object sender, GameAbortedArgs gameAbortedArgs)
        {
            if (isWaitingForAgentThread)
                _aiAgent.KillAsynchronousProcessing();
        }

        
        public override void OnTurnStart()
        {
            FakeNunit.Assert.NotNull(_aiAgent, "HiveComputerPlayerController MUST set an AI agent with the SetAgent() method prior to starting the game!");
            // The countdown is reset before the base call, which may itself enact an automatic
            // pass when no move exists.
            _millisecondsToWait = DELAY_TO_THINK_IN_MILLIS;
            OnScreenDebugger.SetTag("Ai State", "Waiting (pretending to think...)");

            base.OnTurnStart();
        }
        
        public override void OnTurnEnd()
        {
            OnScreenDebugger.ClearTag("Ai State");
            base.OnTurnEnd();
        }

        /// <summary>
        /// On the computer's turn: waits DELAY_TO_THINK_IN_MILLIS, runs the agent on its own thread,
        /// then enacts the ply it found. Nothing advances while paused or after the game is over.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
            // Pausing freezes the countdown, because nothing below runs while paused.
            if (GameController.GameData.IsPaused || GameController.GameData.IsGameOver || !Player.Data.IsMyTurn)
                return;

            if (!isWaitingForAgentThread)
            {
                // At 60 updates per second, each frame subtracts about 16.7 ms, so 1000 ms runs
                // out after roughly 60 frames.
                _millisecondsToWait -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_millisecondsToWait <= 0)
                {
                    isWaitingForAgentThread = true;
                    PlyCalculatorThread = new Thread(_aiAgent.CalculateNextPlyAsynchronously);
                    // As a background thread, a search still running does not keep the process
                    // alive at exit.
                    PlyCalculatorThread.IsBackground = true;
                    PlyCalculatorThread.Start();
                }
            }
            else if (!PlyCalculatorThread.IsAlive)
            {
                isWaitingForAgentThread = false;
                IHivePly ply;
                lock (_aiAgent.NextPlyLocker)
                {
                    ply = (IHivePly)_aiAgent.NextPly;
                    // NextPly is cleared so a later turn cannot pick up this ply again.
                    _aiAgent.NextPly = null;
                }
                // A killed search may leave a partial or null result, so nothing is enacted.
                if (ply != null && !_aiAgent.WasForceKilled)
                {
                    EnactPly(ply);
                    ply.Dispose();
                }
            }
        }

    }
}
