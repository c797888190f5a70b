using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace AlreVan.GameCommon {
    /// <summary>
    /// A common pattern across game Screens is to execute differently while transitioning from screen
    /// to screen.  This interface has the members Screens need to determine if they are on or off
    /// the main Update loop.
    /// </summary>
    public interface IScreen : IGameComponent, ILoadDuringLoadingScreen {
        /// <summary>
        /// This gives back the non-generic IGame; typed screens hide it with a typed Game.
        /// </summary>
        IGame Game { get; }
        Camera PrimaryCamera { get; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        /// <summary>
        /// This runs in place of the normal update while the screen is off the main update loop.
        /// </summary>
        void IdleUpdate(GameTime gameTime);

        /// <summary>
        /// A screen can take over a cue already playing so the music carries on across a screen
        /// change.
        /// </summary>
        void TakeOverPlayingCue(Cue cueToTakeOver);
        void PauseMusic();

        string GetBackgroundMusicCueName();
        Cue GetBackgroundMusicCue();
        void ClearBackgroundMusicCue();

        void Shutdown();
        void Resize();
        /// <summary>
        /// Width and Height are expected to follow a call to Resize.
        /// </summary>
        int Width { get; }
        int Height { get; }
    }
}
