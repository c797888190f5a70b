/*
 * Lists the Hive piece kinds; XML loading parses element names into these values.
 */
namespace AlreVan.BoardGames.Hive.GamePieces
{
    public enum HiveGamePieceType
    {
        Ant, Beetle, Grasshopper, Queen, Spider, Pillbug, Mosquito, Ladybug, HiveGamePiece
    }
}
