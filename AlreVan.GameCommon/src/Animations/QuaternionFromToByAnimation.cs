using System;

using Microsoft.Xna.Framework;

// ReSharper disable once CheckNamespace
// Intentionally left in the same namespace as the original project file to "upgrade" it to the new XNA 4.0 Framework
namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Tweens a Quaternion property using the quaternion traits.
    /// </summary>
    public class QuaternionFromToByAnimation : FromToByAnimation<Quaternion, QuaternionFromToByAnimation>
    {
        #region Properties
        public override IAnimationValueTraits<Quaternion> Traits
        {
            get
            {
                return traits;
            }
        }
        #endregion

        #region CTor
        /// <summary>
        /// CTor
        /// </summary>
        [System.Obsolete]
        public QuaternionFromToByAnimation()
        {
        }
        #endregion

        #region DATA
        /// <summary>
        /// One stateless traits instance is shared by every quaternion animation.
        /// </summary>
        private static IAnimationValueTraits<Quaternion> traits = new QuaternionAnimationValueTraits();
        #endregion
    }
}
