namespace AlreVan.GameCommon {
    /// <summary>
    /// A trivial interface solely to help with naming
    /// </summary>
    public interface ILoadDuringLoadingScreen {	
        /// <summary>
        /// The name marks content that is loaded while the loading screen shows, apart from the
        /// ordinary LoadContent.
        /// </summary>
        void LoadContent_DuringLoadingScreen();
    }
}
