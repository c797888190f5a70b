#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AlreVan.GameCommon
{
    /// <summary>
    /// This screen layer simply draws a texture to be used as an overlay when the game is paused.
    /// Why not just draw a texture with an ordinary screen layer? Because it also automatically
    /// hides/shows it when the game is paused/unpaused.
    /// </summary>
    public class PauseOverlayScreenLayer : SimpleTextureScreenLayer
    {
        #region Constructors

        /// <summary>
        /// Construct a PauseOverlayScreenLayer with the default texture... meaning one
        /// which is expected to exist in your Content/ folder under the normal name.
        /// For example, if your project is called "spaceminer" then the file loaded
        /// will be "spaceminer/Content/Textures/pause_overlay.xnb"
        /// </summary>
        public PauseOverlayScreenLayer(IScreen Screen) : this(Screen, "Textures/pause_overlay") { }

        /// <summary>
        /// Construct a PauseOverlayScreenLayer with the specified texture. The texture string
        /// will be used with the content manager to load a texture at runtime.
        /// </summary>
        /// <param name="textureFilename">String you'd pass into your Content manager to load this
        /// texture at runtime. It exclude the .xnb. For example: "Textures/pause_overlay"</param>
        public PauseOverlayScreenLayer(IScreen Screen, string textureFilename) : base(Screen, textureFilename) {
            // Draw it on top of all other layers
            DrawOrder = int.MaxValue;

            // Set it visible iff the Screen is paused
            IsVisible = Screen.Game.Data.IsPaused;

            // Subscribe to be notified when the game is paused/unpaused
            Screen.Game.Data.PauseStateChanged += new EventHandler<EventArgs>(Data_PauseStateChanged);
        }
        #endregion

        /// <summary>
        /// Re-reads the pause flag rather than trusting the event arguments, which carry no state.
        /// </summary>
        void Data_PauseStateChanged(object sender, EventArgs e)
        {
            OnPauseStateChanged(Screen.Game.Data.IsPaused);
        }

        #region Methods
        /// <summary>
        /// Override to react to pausing differently; an override that does not call the base leaves
        /// visibility unchanged.
        /// </summary>
        public virtual void OnPauseStateChanged(bool NewPauseState)
        {
            // Visible exactly while paused; the constructor sets the starting value because this
            // only fires on changes.
            IsVisible = NewPauseState;
        }

        /// <summary>
        /// Stops listening for pause changes.
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();
            Screen.Game.Data.PauseStateChanged -= Data_PauseStateChanged;
        }

        #endregion
    }
}
