#region File Description
//-----------------------------------------------------------------------------
// SimpleTextureBackgroundLayer.cs
//-----------------------------------------------------------------------------
#endregion

using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon;              //for debugging flags
using Microsoft.Xna.Framework;              //for game


namespace AlreVan.GameCommon
{
    /// <summary>
    /// A simple screen layer that takes an image and simply displays it in a background layer.
    /// </summary>
    public class SimpleTextureBackgroundLayer : SimpleTextureScreenLayer, IBackgroundLayer
    {
        /// <summary>
        /// Builds a layer with no screen and no image path; both are passed to the base as null.
        /// </summary>
        public SimpleTextureBackgroundLayer()
            : this(Screen: null, ImagePath: null)
        {
        }

        /// <summary>
        /// Adds nothing over SimpleTextureScreenLayer except marking the layer as an
        /// IBackgroundLayer.
        /// </summary>
        public SimpleTextureBackgroundLayer(IScreen Screen, string ImagePath)
            : base(Screen, ImagePath)
        {
        }


    }
}
