/*
 * Defines Hive's four turn modes as shared static instances, each named by a string, and adds
 * those names to the set of valid modes that the base TurnMode reports.
 */
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive
{
    public class HiveTurnMode : TurnMode
    {
        private const string CHOOSINGPIECETOPLACE_STR = "choosingpiecetoplace";
        private const string PLACINGPIECE_STR = "placingpiece";
        private const string CHOOSINGPIECETOMOVE_STR = "choosingpiecetomove";
        private const string MOVINGPIECE_STR = "movingpiece";

        public static HiveTurnMode ChoosingPieceToPlace = new HiveTurnMode(CHOOSINGPIECETOPLACE_STR);
        public static HiveTurnMode PlacingPiece = new HiveTurnMode(PLACINGPIECE_STR);
        public static HiveTurnMode ChoosingPieceToMove = new HiveTurnMode(CHOOSINGPIECETOMOVE_STR);
        public static HiveTurnMode MovingPiece = new HiveTurnMode(MOVINGPIECE_STR);

        public HiveTurnMode(string turnModeName) : base(turnModeName) { }

        public override BSet<string> GetValidTurnModes()
        {
            // Starting from the base set keeps the base class's modes valid; the four Hive names
            // are then added to it.
            BSet<string> turnModes = base.GetValidTurnModes();

            turnModes.Add(CHOOSINGPIECETOPLACE_STR);
            turnModes.Add(PLACINGPIECE_STR);
            turnModes.Add(CHOOSINGPIECETOMOVE_STR);
            turnModes.Add(MOVINGPIECE_STR);

            return turnModes;
        }
    }
}
