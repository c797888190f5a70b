using System;

using Microsoft.Xna.Framework;


// ReSharper disable once CheckNamespace
// Intentionally left in the same namespace as the original project file to "upgrade" it to the new XNA 4.0 Framework
namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Tweens a Vector3 property, such as the camera's FocalPoint.
    /// </summary>
    public class Vector3FromToByAnimation : FromToByAnimation<Vector3, Vector3FromToByAnimation>
    {
        #region Properties
        public override IAnimationValueTraits<Vector3> Traits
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
        public Vector3FromToByAnimation()
        {
        }
        #endregion

        #region DATA
        /// <summary>
        /// One stateless traits instance is shared by every Vector3 animation.
        /// </summary>
        private static IAnimationValueTraits<Vector3> traits = new Vector3AnimationValueTraits();
        #endregion
    }
}
