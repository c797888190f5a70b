using System;
using Microsoft.Xna.Framework;

// ReSharper disable once CheckNamespace
// Intentionally left in the same namespace as the original project file to "upgrade" it to the new XNA 4.0 Framework
namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Defines the required aritmetric operations to support animationss
    /// </summary>
    public class ColorAnimationValueTraits : IAnimationValueTraits<Color>
    {
        #region IAnimationValueTraits<Color> Members

        /// <summary>
        /// The int Color constructor clamps each channel to 0..255, so sums above 255 saturate.
        /// </summary>
        public Color Add(Color A, Color B)
        {
            return new Color(A.R + B.R, A.G + B.G, A.B + B.B, A.A + B.A);
        }
        public Color Add(Color A, float Units)
        {
            return new Color((int)(A.R + Units), (int)(A.G + Units), (int)(A.B + Units), (int)(A.A + Units));
        }
        /// <summary>
        /// Negative channel differences clamp to 0, so this cannot represent a negative offset.
        /// </summary>
        public Color Subtract(Color A, Color B)
        {
            return new Color(A.R - B.R, A.G - B.G, A.B - B.B, A.A - B.A);
        }
        public Color Scale(Color A, float Factor)
        {
            return A * Factor;
        }
        /// <summary>
        /// The Euclidean distance over the four byte channels, alpha included.
        /// </summary>
        public float DistanceBetween(Color A, Color B)
        {
            return (float)Math.Sqrt((A.R - B.R) * (A.R - B.R) + (A.G - B.G) * (A.G - B.G) + (A.B - B.B)*(A.B - B.B) + (A.A - B.A)*(A.A - B.A));
        }
        /// <summary>
        /// Each channel is blended and rounded to the nearest byte. The colours are already
        /// premultiplied, so RGB is not multiplied by alpha again.
        /// </summary>
        public Color Interpolate(Color A, Color B, float Percent)
        {
            return new Color((int)Math.Round(A.R + (B.R - A.R) * Percent), (int)Math.Round(A.G + (B.G - A.G) * Percent), (int)Math.Round(A.B + (B.B - A.B) * Percent), (int)Math.Round(A.A + (B.A - A.A) * Percent));
        }

        public void Set(Color Value, IAnimatableProperty<Color> Property)
        {
            Property.AnimationValue = Value;
        }

        public bool AreEqual(Color A, Color B)
        {
            return A == B;
        }

        #endregion
    }
}
