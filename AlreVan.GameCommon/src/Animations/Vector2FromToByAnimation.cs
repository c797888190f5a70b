/*
 * Specializes the generic from-to-by animation for Vector2 values by supplying Vector2 value
 * traits.
 */
using System;

using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations
{
    public class Vector2FromToByAnimation : FromToByAnimation<Vector2, Vector2FromToByAnimation>
    {
        public override IAnimationValueTraits<Vector2> Traits
        {
            get { return traits; }
        }
        /// <summary>
        /// Static, so every animation of this type shares one traits instance.
        /// </summary>
        static IAnimationValueTraits<Vector2> traits = new Vector2AnimationValueTraits();

        [Obsolete]
        public Vector2FromToByAnimation() { }
    }
}
