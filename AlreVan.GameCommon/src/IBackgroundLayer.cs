namespace AlreVan.GameCommon {
    /// <summary>
    /// Marks a screen layer that can serve as a screen's background; it adds no members.
    /// </summary>
    public interface IBackgroundLayer : IScreenLayer {
    }
}
