#region File Description
//-----------------------------------------------------------------------------
// View.cs
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// A class that keeps track of what a screen needs to draw itself, and that also implements
    /// events for what to do when its visuals, sprites and/or screen layers change.
    /// </summary>
    public abstract class View<TGameData> : GameCommon.IView, GameCommon.ILoadDuringLoadingScreen
        where TGameData : GameCommon.IGameData
    {
        #region IView Members

        /// <summary>
        /// Each event fires after its list has changed. The args carry the added items first and
        /// the removed items second, and whichever side is unused is null.
        /// </summary>
        public event EventHandler<VisualsChangedEventArgs> VisualsChanged;
        public event EventHandler<SpritesChangedEventArgs> SpritesChanged;
        public event EventHandler<ScreenLayersChangedEventArgs> ScreenLayersChanged;

        /// <summary>
        /// Some convenience variables
        /// </summary>
        BList<Visual> _visuals = Factory<BList<Visual>>.Create(100);
        /// <summary>
        /// The backing list is exposed only as read-only, so subclasses must use the protected add,
        /// remove and clear methods, which are what raise the change events.
        /// </summary>
        public IReadOnlyList<Visual> Visuals { get { return _visuals; } } //read-only to outside world

        BList<Sprite> _sprites = Factory<BList<Sprite>>.Create(100);
        public IReadOnlyList<Sprite> Sprites { get { return _sprites; } } //read-only to outside world

        BList<ScreenLayer> _screenLayers = Factory<BList<ScreenLayer>>.Create(10);
        public IReadOnlyList<ScreenLayer> ScreenLayers { get { return _screenLayers; } }
        #endregion

        /// <summary>
        /// This flag is set once the loading-screen pass has run and is never reset. From then on,
        /// AddScreenLayer loads each new layer as soon as it is added.
        /// </summary>
        private bool contentLoaded;

        public TGameData GameData { get; private set; }
        public View(TGameData GameData)
        {
            this.GameData = GameData;
        }

        /// <summary>
        /// Typically will call LoadContent_DuringLoadingScreen() on any ScreenLayers that support
        /// that method.
        /// </summary>
        public virtual void LoadContent_DuringLoadingScreen()
        {
            // Only layers present at this moment are loaded here. Layers added later are loaded by
            // AddScreenLayer because of contentLoaded.
            foreach (GameCommon.ScreenLayer layer in _screenLayers)
            {
                layer.LoadContent_DuringLoadingScreen();
            }

            contentLoaded = true;
        }

        public virtual void Resize()
        {
        }







        /// <summary>
        /// See DefaultView to see how to use this.
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
        }

        protected void AddVisual(GameCommon.Visual Visual)
        {
            // Duplicates are not checked for, so the same visual can appear in the list more than
            // once.
            _visuals.Add(Visual);

            if(VisualsChanged != null)
            {
                VisualsChanged(this, new VisualsChangedEventArgs(new Visual[] { Visual }, null));
            }
        }

        protected void RemoveVisual(GameCommon.Visual Visual)
        {
            // List.Remove takes out only the first matching entry. The event still fires even when
            // the visual was not in the list.
            _visuals.Remove(Visual);

            if(VisualsChanged != null)
            {
                VisualsChanged(this, new VisualsChangedEventArgs(null, new Visual[] { Visual }));
            }
        }

        protected void ClearVisuals()
        {
            // A snapshot is taken before clearing so that handlers receive the removed items. On
            // an empty list the event still fires, with an empty array.
            GameCommon.Visual[] removedVisuals = _visuals.ToArray();
            _visuals.Clear();

            if(VisualsChanged != null)
            {
                VisualsChanged(this, new VisualsChangedEventArgs(null, removedVisuals));
            }
        }

        protected void AddSprite(GameCommon.Sprite Sprite)
        {
            _sprites.Add(Sprite);

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(new Sprite[] { Sprite }, null));
            }
        }

        protected void AddSprites(IEnumerable<GameCommon.Sprite> Sprites)
        {
            // Handlers receive the caller's sequence itself rather than a copy, so it is
            // enumerated once here and again by any handler that walks it.
            _sprites.AddRange(Sprites);

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(Sprites, null));
            }
        }

        protected void RemoveSprite(GameCommon.Sprite Sprite)
        {
            _sprites.Remove(Sprite);

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(null, new Sprite[] { Sprite }));
            }
        }

        protected void RemoveSprites(IEnumerable<GameCommon.Sprite> Sprites)
        {
            // Each sprite is removed one at a time, with only its first match taken out. A single
            // event then reports the whole passed sequence as removed.
            foreach (GameCommon.Sprite sprite in Sprites)
            {
                _sprites.Remove(sprite);
            }

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(null, Sprites));
            }
        }

        protected void ClearSprites()
        {
            GameCommon.Sprite[] removedSprites = _sprites.ToArray();
            _sprites.Clear();

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(null, removedSprites));
            }
        }

        protected void AddScreenLayer(GameCommon.ScreenLayer layer)
        {
            _screenLayers.Add(layer);

            //If we're using a loading screen, then we need to support calling LoadContent_DuringLoadingScreen() on a new
            //screen layer that gets added after that phase.
            if (contentLoaded)
            {
                // Loading happens before the event is raised, so handlers always see a layer whose
                // content is ready once the loading phase has passed.
                layer.LoadContent_DuringLoadingScreen();
            }

            if (ScreenLayersChanged != null)
            {
                ScreenLayersChanged(this, new ScreenLayersChangedEventArgs(new GameCommon.ScreenLayer[] { layer }, null));
            }
        }

        protected void RemoveScreenLayer(GameCommon.ScreenLayer layerToRemove)
        {
            // The removed layer gets no unload call here; only the list entry and the event are
            // affected.
            _screenLayers.Remove(layerToRemove);

            if (ScreenLayersChanged != null)
            {
                ScreenLayersChanged(this, new ScreenLayersChangedEventArgs(null, new GameCommon.ScreenLayer[] { layerToRemove }));
            }
        }

        protected void ClearScreenLayers()
        {
            // As with ClearVisuals, the array is built before the list is emptied, so handlers get
            // every layer that was present.
            GameCommon.ScreenLayer[] removedScreenLayers = _screenLayers.ToArray();
            _screenLayers.Clear();

            if (ScreenLayersChanged != null)
            {
                ScreenLayersChanged(this, new ScreenLayersChangedEventArgs(null, removedScreenLayers));
            }
        }
    }
}
