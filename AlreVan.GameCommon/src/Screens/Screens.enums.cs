/*
 * Two directions, named for the top-left and bottom-right corners.
 */
namespace AlreVan.GameCommon.Screens {
    public enum Direction {
        TopLeft, BottomRight
    }
}
