using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace AlreVan.GameCommon {
    /// <summary>
    /// An AnimatingVisual is distinct from a vanilla Visual because a Visual has
    /// a "baseWorldPosition", for example, and an AnimatingVisual has an
    /// "AnimatedScale".  The Visual class is responsible for merging all of the data
    /// sources together into a manipulatable and finalized transformation matrix
    /// </summary>
    public interface ITransformAnimation {
        event EventHandler AnimationComplete;
        /// <summary>
        /// Position, scale and rotation are given apart, so Visual merges them into its final
        /// matrix.
        /// </summary>
        Vector3 Position { get; }
        Vector3 Scale { get; }
        Quaternion Rotation { get; }
        /// <summary>
        /// The result of Update is returned to the caller, and AnimationComplete is raised when the
        /// animation finishes.
        /// </summary>
        bool Update(GameTime GameTime);
    }
}
