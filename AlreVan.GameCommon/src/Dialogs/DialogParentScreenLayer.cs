using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Dialogs
{
    /// <summary>
    /// This class can be used as an alternative to the background layer. It
    /// draws the parent screen when it renders. This is useful because it allows
    /// proper management of updates and such for the parent screen when showing a
    /// dialog window in a different process, such as running the game in a different
    /// thread.
    /// </summary>
    public class DialogParentScreenLayer : BackgroundLayer
    {
        private DrawableGameComponent _parentScreen;

        public DialogParentScreenLayer(IScreen dialogScreen, DrawableGameComponent parentScreen)
            : base(dialogScreen)
        {
            // The parent is drawn here but never updated by this layer.
            this._parentScreen = parentScreen;   
        }

        /// <summary>
        /// The base background is drawn first, then the parent screen on top, so the dialog appears
        /// over the live parent screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
 	        base.Draw(gameTime);

            _parentScreen.Draw(gameTime);
        }
    }
}
