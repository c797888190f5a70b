using AlreVan.BoardGames.BoardGameCommon;

namespace AlreVan.BoardGames.Hive.Plies
{
    /// <summary>
    /// A Hive ply: a placement, a movement or a pass.
    /// </summary>
    public interface IHivePly : IPly
    {
    }
}
