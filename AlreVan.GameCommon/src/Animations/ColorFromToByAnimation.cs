/*
 * A from/to/by animation of Colors, whose value handling comes from a ColorAnimationValueTraits.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations
{
    public class ColorFromToByAnimation : FromToByAnimation<Color, ColorFromToByAnimation>
    {
        /// <summary>
        /// Static, so every instance shares one traits object.
        /// </summary>
        private static IAnimationValueTraits<Color> traits = new ColorAnimationValueTraits();
        public override IAnimationValueTraits<Color> Traits
        {
            get { return traits; }
        }

        [Obsolete]
        public ColorFromToByAnimation()
        { }
    }
}
