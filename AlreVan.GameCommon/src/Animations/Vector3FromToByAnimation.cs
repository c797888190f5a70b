/*
 * A concrete from-to-by animation over Vector3 values; every instance returns the same static
 * Vector3 traits object, so no traits are allocated per animation.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations
{
    public class Vector3FromToByAnimation : FromToByAnimation<Vector3, Vector3FromToByAnimation>
    {
        private static IAnimationValueTraits<Vector3> traits = new Vector3AnimationValueTraits();
        public override IAnimationValueTraits<Vector3> Traits
        {
            get { return traits; }
        }

        [Obsolete]
        public Vector3FromToByAnimation()
        { }
    }
}
