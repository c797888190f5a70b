using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace AlreVan.GameCommon {
    /// <summary>
    /// In my framework--a lot of stuff has one of these.
    /// </summary>
    public interface IHasBoundingSphere {
        /// <summary>
        /// Holders of the sphere can listen here rather than poll BoundingSphere each frame.
        /// </summary>
        event EventHandler<EventArgs> BoundingSphereChanged;
        BoundingSphere BoundingSphere { get; }
    }
}
