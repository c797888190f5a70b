using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// The basic screen layer. It owns a sprite batch, draws the views added to it (their Visuals
    /// through its Camera, then their Sprites) and takes over the screen layers those views hold.
    /// Subclasses draw inside the batch's Begin/End pair through Draw(GameTime, RelativeSpriteBatch).
    /// </summary>
    public class ScreenLayer : IScreenLayer
    {
        private List<IView> views = new List<IView>();
        /// <summary>
        /// Layers held by the views; they follow the views' ScreenLayersChanged events.
        /// </summary>
        private List<ScreenLayer> viewLayers = new List<ScreenLayer>();

        protected RelativeSpriteBatch batch;

        #region IScreenLayer Members

        public virtual IScreen Screen { get; protected set; }
        public Camera Camera { get; private set; }
        public bool IsVisible { get; set; }
        public int DrawOrder { get; set; }

        #endregion

        public ScreenLayer(IScreen Screen) : this(Screen, null)
        {
        }

        public ScreenLayer(IScreen Screen, Camera Camera)
        {
            IsVisible = true;
            this.Screen = Screen;
            this.Camera = Camera;
        }

        /// <summary>
        /// The view is drawn, updated and resized with this layer; its screen layers, present and
        /// future, are drawn on top of its sprites.
        /// </summary>
        public void AddView(IView view)
        {
            views.Add(view);
            foreach (ScreenLayer layer in view.ScreenLayers)
            {
                AdoptLayer(layer);
            }
            view.ScreenLayersChanged += View_ScreenLayersChanged;
        }

        private void View_ScreenLayersChanged(object sender, ScreenLayersChangedEventArgs e)
        {
            // Either list may be null, and a removal list may hold null entries.
            if (e.AddedLayers != null)
            {
                foreach (ScreenLayer layer in e.AddedLayers)
                {
                    AdoptLayer(layer);
                }
            }
            if (e.RemovedLayers != null)
            {
                foreach (ScreenLayer layer in e.RemovedLayers)
                {
                    viewLayers.Remove(layer);
                }
            }
        }

        private void AdoptLayer(ScreenLayer layer)
        {
            if (layer != null && !viewLayers.Contains(layer))
            {
                layer.Screen = Screen;
                viewLayers.Add(layer);
            }
        }

        #region ILoadDuringLoadingScreen Members

        /// <summary>
        /// Uses GameBase.GraphicsDevice, so layers built without a screen can load too. The views
        /// load their own screen layers.
        /// </summary>
        public virtual void LoadContent_DuringLoadingScreen()
        {
            if (batch == null)
            {
                batch = new RelativeSpriteBatch(GameBase.GraphicsDevice);
            }
            foreach (IView view in views)
            {
                view.LoadContent_DuringLoadingScreen();
            }
        }

        #endregion

        public virtual void Resize()
        {
            if (batch != null)
            {
                batch.Resize();
            }
            foreach (IView view in views)
            {
                view.Resize();
            }
            for (int i = 0; i < viewLayers.Count; i++)
            {
                viewLayers[i].Resize();
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (Camera != null)
            {
                Camera.Update(gameTime);
            }
            // Indexed loops, since updating a view may change the lists.
            for (int i = 0; i < views.Count; i++)
            {
                views[i].Update(gameTime);
            }
            for (int i = 0; i < viewLayers.Count; i++)
            {
                viewLayers[i].Update(gameTime);
            }
        }

        /// <summary>
        /// Draws the views' enabled Visuals with this layer's Camera (none without a camera), each
        /// with its own depth state, then everything else inside one Begin/End of the batch.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            // Covers drawing before LoadContent_DuringLoadingScreen has run or after Shutdown.
            if (batch == null)
            {
                batch = new RelativeSpriteBatch(GameBase.GraphicsDevice);
            }

            if (Camera != null)
            {
                GraphicsDevice device = GameBase.GraphicsDevice;
                device.BlendState = BlendState.AlphaBlend;
                foreach (IView view in views)
                {
                    foreach (Visual visual in view.Visuals)
                    {
                        if (visual.Enabled)
                        {
                            device.DepthStencilState = visual.DepthStencilState;
                            visual.Draw(gameTime, Camera);
                        }
                    }
                }
            }

            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            Draw(gameTime, batch);

            batch.End();
        }

        /// <summary>
        /// Draws the views' enabled Sprites, then the visible screen layers taken over from the views.
        /// </summary>
        public virtual void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            foreach (IView view in views)
            {
                foreach (Sprite sprite in view.Sprites)
                {
                    if (sprite.Enabled)
                    {
                        sprite.Draw(gameTime, spriteBatch);
                    }
                }
            }
            for (int i = 0; i < viewLayers.Count; i++)
            {
                if (viewLayers[i].IsVisible)
                {
                    viewLayers[i].Draw(gameTime, spriteBatch);
                }
            }
        }

        /// <summary>
        /// Safe to call twice; the next Draw recreates the batch.
        /// </summary>
        public virtual void Shutdown()
        {
            if (batch != null)
            {
                batch.Dispose();
                batch = null;
            }
            for (int i = 0; i < viewLayers.Count; i++)
            {
                viewLayers[i].Shutdown();
            }
        }
    }
}
