using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon {
	/// <summary>
	/// I think this helps me treat all the screen layers as the
	/// same type, and makes lookups generic.
	/// </summary>
	public interface IScreenLayer : ILoadDuringLoadingScreen {	
        Camera Camera {get;}
        IScreen Screen { get; }
        bool IsVisible { get; set; }
        /// <summary>
        /// This is settable so layers can be reordered; the order lookups depend on it.
        /// </summary>
        int DrawOrder { get; set; }
        void Update(GameTime gameTime);
        void Draw(GameTime gameTime);
        /// <summary>
        /// This overload draws into a batch the caller supplies, so several layers can share one
        /// batch.
        /// </summary>
        void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch);
        void Shutdown();
        void Resize();
    }
}
