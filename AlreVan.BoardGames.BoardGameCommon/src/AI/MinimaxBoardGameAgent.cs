using System;
using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon.AI
{
    /// <summary>
    /// Depth-limited minimax with alpha-beta pruning over the controller's game tree. Scores are
    /// always from the controlling player's side: its own nodes maximise, the opponent's minimise.
    /// Children are ordered by their static score (killer plies first) and capped at
    /// BranchingFactorUpperBound.
    /// </summary>
    public abstract class MinimaxBoardGameAgent<GTN, P, GS, BGPD, PAT, BGC, BCPC, BGD, BT> : ComputerBoardGameAgent<P, GS, BGPD, PAT, BGC, BCPC, BGD, BT>
        where GTN : GameTreeNode<GTN, PAT, BT, BGPD>, new()
        where P : IPly
        where PAT : PlayerArmyType
        where BGPD : BoardGamePlayerData<BGPD, PAT>, IFactoryCreatable<BGPD>, new()
        where BGC : BoardGameController<BGD, GS, BGPD, BT>
        where BCPC : BoardGamePlayerController<BGPD, BGC>, IMinimaxBoardGamePlayerController<GTN, PAT, BT, BGPD>
        where GS : IGameSettings, new()
        where BGD : IBoardGameGameData<GS, BGPD, BT>, new()
        where BT : IBoard, IBoard<BT>, IFactoryCreatable<BT>, new()
    {
        private const int KILLERS_PER_LEVEL = 2;

        /// <summary>
        /// Number of plies searched ahead; 1 scores only the positions after the computer's own
        /// plies.
        /// </summary>
        public int LookAhead { get; set; }
        public double AiTimeLimitMillis { get; set; }
        public bool UseKillerPlies { get; set; }
        public int? BranchingFactorUpperBound { get; set; }

        private readonly BCPC _minimaxController;
        private readonly MinimaxStats _stats = new MinimaxStats();
        private DateTime _deadline;
        /// <summary>
        /// Hash codes of the plies that caused a cut-off, per tree level (plies compare by hash).
        /// </summary>
        private List<int>[] _killerPlyHashes;

        public MinimaxBoardGameAgent(BCPC minimaxController)
            : base(minimaxController)
        {
            _minimaxController = minimaxController;
        }

        public override P CalculateNextPly()
        {
            HasTimedOut = false;
            _stats.Reset();
            _stats.Depth = LookAhead;
            _stats.UsingKillerPlies = UseKillerPlies;
            _stats.KillersPerLevel = UseKillerPlies ? KILLERS_PER_LEVEL : 0;
            _deadline = _stats.StartTime.AddMilliseconds(AiTimeLimitMillis);
            _killerPlyHashes = new List<int>[Math.Max(LookAhead, 1)];
            for (int i = 0; i < _killerPlyHashes.Length; i++)
                _killerPlyHashes[i] = new List<int>(KILLERS_PER_LEVEL);
            BGPD playerData = BoardGamePlayerController.Player.Data;
            playerData.Percent = 0;
            OnScreenDebugger.SetTag(MinimaxStats.AI_STATE, "Searching " + LookAhead + " plies ahead");

            GTN root = (GTN)_minimaxController.GetRootNode();
            BList<IPly> plies = Factory<BList<IPly>>.Create();
            int bestIndex;
            Search(root, Math.Max(LookAhead, 1), 0, double.NegativeInfinity, double.PositiveInfinity, plies, out bestIndex);
            root.Dispose();

            IPly result;
            if (bestIndex < 0 && plies.Count > 0 && !WasForceKilled)
                bestIndex = 0; // timed out before any ply was searched fully: take the best by static score
            if (bestIndex >= 0)
            {
                result = plies[bestIndex];
                plies.RemoveAt(bestIndex);
            }
            else
            {
                result = _minimaxController.GetEmergencyPly();
            }
            DisposePlies(plies);

            _stats.BestPlyIndex = bestIndex;
            _stats.EndTime = DateTime.UtcNow;
            _stats.DebugOnScreen();
            OnScreenDebugger.SetTag(MinimaxStats.AI_STATE, (WasForceKilled ? "Killed" : HasTimedOut ? "Timed out" : "Done") + " after " + _stats.GetDuration());
            playerData.Percent = 100;
            return (P)result;
        }

        /// <summary>
        /// Searches node's children depthLeft plies deep and returns node's value. The children's
        /// plies are left in 'ordered' (best first, each with its MostRecentScore) for the caller to
        /// dispose; bestIndex is the ply giving the value, or -1 if none was searched fully.
        /// </summary>
        private double Search(GTN node, int depthLeft, int level, double alpha, double beta, BList<IPly> ordered, out int bestIndex)
        {
            _stats.NodesVisited++;
            bool maximising = IsOwnNode(node);
            BList<GTN> children = Factory<BList<GTN>>.Create();
            ExpandNode(node, maximising, level, ordered, children);

            double best = maximising ? double.NegativeInfinity : double.PositiveInfinity;
            bestIndex = -1;
            for (int i = 0; i < ordered.Count; i++)
            {
                IPly ply = ordered[i];
                double score = ply.MostRecentScore;
                if (depthLeft > 1 && _minimaxController.CheckIsGameOver(children[i]) == null)
                {
                    // A subtree not searched, or cut short, gives no usable score.
                    if (ShouldStop())
                        break;
                    BList<IPly> childPlies = Factory<BList<IPly>>.Create();
                    int childBestIndex;
                    score = Search(children[i], depthLeft - 1, level + 1, alpha, beta, childPlies, out childBestIndex);
                    DisposePlies(childPlies);
                    if (ShouldStop())
                        break;
                }
                ply.MostRecentScore = score;
                if (level == 0)
                {
                    _stats.NumberOfMovesFullyEvaluated++;
                    BoardGamePlayerController.Player.Data.Percent = (i + 1) * 100 / ordered.Count;
                }

                if (maximising ? score > best : score < best)
                {
                    best = score;
                    bestIndex = i;
                }
                if (maximising)
                    alpha = Math.Max(alpha, best);
                else
                    beta = Math.Min(beta, best);
                if (alpha >= beta)
                {
                    _stats.NumPruneEvents++;
                    RememberKillerPly(ply, level);
                    break;
                }
            }

            for (int i = 0; i < children.Count; i++)
                children[i].Dispose();
            children.Dispose();
            return best;
        }

        /// <summary>
        /// Fills 'ordered' with node's plies and 'children' with the matching nodes, each ply
        /// holding its child's static score, best first for the side to move and killer plies
        /// before the rest; plies beyond BranchingFactorUpperBound are dropped.
        /// </summary>
        private void ExpandNode(GTN node, bool maximising, int level, BList<IPly> ordered, BList<GTN> children)
        {
            BList<IPly> plies = Factory<BList<IPly>>.Create();
            _minimaxController.GetAllPossiblePlies(node, plies);
            if (level == 0)
                _stats.TopLevelBranchingFactor = plies.Count;
            _stats.MaxBranchingFactor = Math.Max(_stats.MaxBranchingFactor, plies.Count);

            for (int i = 0; i < plies.Count; i++)
            {
                IPly ply = plies[i];
                GTN child = (GTN)_minimaxController.ModifyNode(node, ply);
                _stats.NodesEvaluated++;
                ply.MostRecentScore = _minimaxController.GetScoreForNode(child);

                int position = ordered.Count;
                while (position > 0 && Precedes(ply, ordered[position - 1], maximising, level))
                    position--;
                ordered.Insert(position, ply);
                children.Insert(position, child);
            }
            plies.Dispose();

            if (BranchingFactorUpperBound.HasValue)
            {
                while (ordered.Count > Math.Max(BranchingFactorUpperBound.Value, 1))
                {
                    int last = ordered.Count - 1;
                    ordered[last].Dispose();
                    children[last].Dispose();
                    ordered.RemoveAt(last);
                    children.RemoveAt(last);
                }
            }
        }

        private bool Precedes(IPly a, IPly b, bool maximising, int level)
        {
            if (UseKillerPlies)
            {
                bool aIsKiller = _killerPlyHashes[level].Contains(a.GetHashCode());
                bool bIsKiller = _killerPlyHashes[level].Contains(b.GetHashCode());
                if (aIsKiller != bIsKiller)
                    return aIsKiller;
            }
            return maximising ? a.MostRecentScore > b.MostRecentScore : a.MostRecentScore < b.MostRecentScore;
        }

        private void RememberKillerPly(IPly ply, int level)
        {
            if (!UseKillerPlies)
                return;
            List<int> killers = _killerPlyHashes[level];
            int hash = ply.GetHashCode();
            if (killers.Contains(hash))
                return;
            if (killers.Count == KILLERS_PER_LEVEL)
                killers.RemoveAt(0);
            killers.Add(hash);
        }

        private bool IsOwnNode(GTN node)
        {
            return node.GetActivePlayer().PlayerArmyType == BoardGamePlayerController.Player.Data.PlayerArmyType;
        }

        /// <summary>
        /// True once the time limit has passed (HasTimedOut is then set) or the search was killed.
        /// </summary>
        private bool ShouldStop()
        {
            if (!HasTimedOut && DateTime.UtcNow >= _deadline)
                HasTimedOut = true;
            return HasTimedOut || WasForceKilled;
        }

        private static void DisposePlies(BList<IPly> plies)
        {
            for (int i = 0; i < plies.Count; i++)
                plies[i].Dispose();
            plies.Dispose();
        }
    }
}
