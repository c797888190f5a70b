/*
 * Declares the game-specific hooks a minimax search needs: a root node, the plies possible from a
 * node, the node a ply leads to, a score for a node, a game-over check and a fallback ply. All of
 * them work over one set of generic node, army, board and player-data types.
 */
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon.AI
{
    public interface IMinimaxBoardGamePlayerController<GTN, T, TBoard, TBGPlayerData>
        where GTN : GameTreeNode<GTN, T, TBoard, TBGPlayerData>, new()
        where T : PlayerArmyType
        where TBoard : IBoard, IBoard<TBoard>, IFactoryCreatable<TBoard>, new()
        where TBGPlayerData : BoardGamePlayerData<TBGPlayerData,T>, IFactoryCreatable<TBGPlayerData>, new()
    {
        /// <summary>
        /// Fills the list the caller passes in instead of returning a new one.
        /// </summary>
        void GetAllPossiblePlies(GameTreeNode<GTN, T, TBoard, TBGPlayerData> node, BList<IPly> allPossiblePlies);

        /// <summary>
        /// This function figures out who is winning between the white and the black players.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        double GetScoreForNode(GameTreeNode<GTN, T, TBoard, TBGPlayerData> node);

        IPly GetEmergencyPly();
        
        GameTreeNode<GTN, T, TBoard, TBGPlayerData> GetRootNode();

        GameTreeNode<GTN, T, TBoard, TBGPlayerData> ModifyNode(GameTreeNode<GTN, T, TBoard, TBGPlayerData> initialNode, IPly ply);
        
        GameOutcome CheckIsGameOver(GameTreeNode<GTN, T, TBoard, TBGPlayerData> node);
    }
}
