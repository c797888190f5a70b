/*
 * Collects counters and timing for one minimax search and shows them in the on-screen debugger.
 * Reset puts every counter back to its start value and stamps StartTime and EndTime with the same
 * instant. GetDuration treats that equality as a search still running. DebugOnScreen formats each
 * field as a named tag, so it gives readable output whether it is called mid-search or after
 * EndTime has been set.
 */
namespace AlreVan.BoardGames.BoardGameCommon.AI
{
    // -------------------------------------------------------------------------
    using System;
    using AlreVan.GameCommon;
    // -------------------------------------------------------------------------
    public class MinimaxStats
    {
        // ---------------------------------------------------------------------
        public const string AI_STATE = "Ai State";
        // ---------------------------------------------------------------------
        public int TopLevelBranchingFactor;
        public int MaxBranchingFactor;
        public int NumberOfMovesFullyEvaluated;
        public int NodesEvaluated;
        public int NodesVisited;
        public int NumPruneEvents;
        public int Depth;
        public DateTime StartTime;
        public DateTime EndTime;
        public bool UsingKillerPlies;
        public int KillersPerLevel;
        public int BestPlyIndex;
        // ---------------------------------------------------------------------
        public MinimaxStats()
        {
            Reset();
        } // end MinimaxStats
        // ---------------------------------------------------------------------
        public void Reset()
        {
            TopLevelBranchingFactor = 0;
            // Starts at -1, below any real count of moves, and is shown as -1 until a value is
            // stored.
            MaxBranchingFactor = -1;
            NumberOfMovesFullyEvaluated = 0;
            NodesEvaluated = 0;
            NodesVisited = 0;
            NumPruneEvents = 0;
            Depth = 0;
            StartTime = DateTime.UtcNow;
            // Equal start and end times are the in-progress marker that GetDuration reads. Setting
            // EndTime to any other instant marks the search as finished.
            EndTime = StartTime;
            UsingKillerPlies = false;
            KillersPerLevel = 0;
            // -1 means no best ply has been chosen yet, and DebugOnScreen shows it as -1.
            BestPlyIndex = -1;
        } // end Reset()
        // ---------------------------------------------------------------------
        public string GetDuration()
        {
            long ticks;
            // A search that really finished in zero ticks would also take this branch and report
            // the time elapsed up to now.
            if (EndTime.Ticks == StartTime.Ticks)
            { // still in progress, use following as a temporary :
                ticks = DateTime.UtcNow.Ticks - StartTime.Ticks;
            }
            else
            {
                ticks = EndTime.Ticks - StartTime.Ticks;
            }
            System.TimeSpan duration = new System.TimeSpan(ticks);
            // For example, StartTime at 10,000,000 ticks and EndTime at 35,000,000 gives
            // 25,000,000 ticks, which is 2,500 ms, and the text "2.5 seconds". The number is
            // formatted with the current culture.
            return duration.TotalMilliseconds / 1000.0d + " seconds";
        } // end public string GetDuration()
        // ---------------------------------------------------------------------
        public void DebugOnScreen()
        {
            // Passing false reads the current heap estimate without forcing a garbage collection
            // first.
            OnScreenDebugger.SetTag("TOTAL MEMORY", GC.GetTotalMemory(false).ToString());

            OnScreenDebugger.SetTag("MINIMAX Top Level Branching Factor", TopLevelBranchingFactor.ToString());
            OnScreenDebugger.SetTag("MINIMAX Max branching-factor/level", MaxBranchingFactor.ToString());
            OnScreenDebugger.SetTag("MINIMAX Moves fully evaluated", NumberOfMovesFullyEvaluated.ToString());
            OnScreenDebugger.SetTag("MINIMAX Nodes Visited", NodesVisited.ToString());
            OnScreenDebugger.SetTag("MINIMAX Nodes Evaluated", NodesEvaluated.ToString());
            OnScreenDebugger.SetTag("MINIMAX Num of Prune events", NumPruneEvents.ToString());
            OnScreenDebugger.SetTag("MINIMAX Duration", GetDuration());
            // KillersPerLevel is shown only when UsingKillerPlies is true; otherwise placeholder
            // text replaces it.
            OnScreenDebugger.SetTag("MINIMAX Using killer plies (per level)", UsingKillerPlies ? KillersPerLevel.ToString() : "[not being used]");
            OnScreenDebugger.SetTag("MINIMAX Depth", Depth.ToString());
            OnScreenDebugger.SetTag("MINIMAX Best ply index", BestPlyIndex.ToString());

        } // end DebugOnScreen
        // ---------------------------------------------------------------------
    } // end public class MinimaxStats
    // -------------------------------------------------------------------------
} // end namespace AlreVan.BoardGames.BoardGameCommon.AI
