namespace AlreVan.BoardGames.BoardGameCommon
{
    using AlreVan.GameCommon;
    // -------------------------------------------------------------------------
    public abstract class BoardGamePlayerData<TPlayerData, TPlayerArmyType> : PlayerData<TPlayerData, TPlayerArmyType>, IBoardGamePlayerData
        where TPlayerData : PlayerData<TPlayerData, TPlayerArmyType>, IFactoryCreatable<TPlayerData>, new()
        where TPlayerArmyType : PlayerArmyType
    {
        // ---------------------------------------------------------------------
        protected BoardGamePlayerData()
        {
        } // end protected BoardGamePlayerData()

        // ---------------------------------------------------------------------
    } // end public abstract class BoardGamePlayerData
    // -------------------------------------------------------------------------
} // end namespace AlreVan.BoardGames.BoardGameCommon
