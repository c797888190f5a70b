using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System;

namespace AlreVan.GameCommon {
    /// <summary>
    /// This a sort of core Screen45 lite implementation that doesn't care
    /// about games.  Maybe the crappy games stack is causing some difficulty?
    /// </summary>
    public interface IView : ILoadDuringLoadingScreen  {
        #region Events
        event EventHandler<VisualsChangedEventArgs> VisualsChanged;

        event EventHandler<SpritesChangedEventArgs> SpritesChanged;

        /// <summary>
        /// Each list has its own change event, so listeners can rebuild only the list that changed.
        /// </summary>
        event EventHandler<ScreenLayersChangedEventArgs> ScreenLayersChanged;
        #endregion Events

        #region Properties
        /// <summary>
        /// Sorted list of Visuals by DrawOrder.  Note that DrawOrder has to be
        /// manually changed on the Visuals, since we obviously don't have sprites
        /// for them to manage.
        /// </summary>
        IReadOnlyList<Visual> Visuals { get; }

        /// <summary>
        /// Sorted list of Sprites by DrawOrder.  Sprites provide their own DrawOrder
        /// method
        /// </summary>
        IReadOnlyList<Sprite> Sprites { get; }

        /// <summary>
        /// List of ScreenLayers, IGGG
        /// </summary>
        IReadOnlyList<ScreenLayer> ScreenLayers { get; }
        #endregion Properties

        #region Methods
        void Update(GameTime gameTime);
        void Resize();
        #endregion Methods
    }
}
