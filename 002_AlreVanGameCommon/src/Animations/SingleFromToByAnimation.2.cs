using System;

using Microsoft.Xna.Framework;



namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Tweens a float property from, to or by a value, using the shared float traits.
    /// </summary>
    public class SingleFromToByAnimation : FromToByAnimation<Single, SingleFromToByAnimation>
    {
        #region Properties
        public override IAnimationValueTraits<Single> Traits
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
        public SingleFromToByAnimation()
        {
        }
        #endregion

        #region DATA
        /// <summary>
        /// One stateless traits instance is shared by all animations of this type.
        /// </summary>
        private static IAnimationValueTraits<float> traits = new SingleAnimationValueTraits();
        #endregion
    }
}
