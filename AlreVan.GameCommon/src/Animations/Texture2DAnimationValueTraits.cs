using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Defines the traits of the Texture2D class.
    /// </summary>
    public class Texture2DAnimationValueTraits : IAnimationValueTraits<Texture2D>
    {
        /// <summary>
        /// Animates by adding two textures. Ultimately this just returns A.
        /// </summary>
        public Texture2D Add(
        	Texture2D A,
        	Texture2D B)
        {
            // Textures cannot be blended, so every arithmetic trait returns the first value
            // unchanged.
            return A;
        }
        
        /// <summary>
        /// Animates  by adding a texture and a number of units. Ultimately this just returns A.
        /// </summary>
        /// <param name="A">A texture in the animation calculation.</param>
        /// <param name="Units">A number of units to add.</param>
        /// <returns>The final result of the animation calculation.</returns>
        public Texture2D Add(
        	Texture2D A,
        	float Units)
        {
            return A;
        }
        
        /// <summary>
        /// Animates  by subtracting two textures. Ultimately this just returns A
        /// </summary>
        /// <param name="A">The initial texture in the animation calculation.</param>
        /// <param name="B">The texture to subtract from the initial in the animation calculation.</param>
        /// <returns>The final result of the animation calculation.</returns>
        public Texture2D Subtract(
        	Texture2D A,
        	Texture2D B)
        {
            return A;
        }
        
        /// <summary>
        /// Animates  by scaling a texture. Ultimately this returns A.
        /// </summary>
        /// <param name="A">A texture in the animation calculation.</param>
        /// <param name="Factor">A scaling factor.</param>
        /// <returns>The final result of the animation calculation.</returns>
        public Texture2D Scale(
        	Texture2D A,
        	float Factor)
        {
            return A;
        }
        
        /// <summary>
        /// Gets the distance between two textures. Always zero.
        /// </summary>
        /// <param name="A">A texture.</param>
        /// <param name="B">A texture.</param>
        /// <returns>The distance.</returns>
        public float DistanceBetween(
        	Texture2D A,
        	Texture2D B)
        {
            // Zero distance means a texture animation has no length to measure by.
            return 0.0f;
        }

        /// <summary>
        /// Linearly interpolates  between two textures. Ultimately this just returns A.
        /// </summary>
        /// <param name="A">The starting value.</param>
        /// <param name="B">The end value.</param>
        /// <param name="Percent">The percent of the distance to particiapte. 0 = A, 1 = B.</param>
        /// <returns>The result of the interpolation.</returns>
        public Texture2D Interpolate(
        	Texture2D A,
        	Texture2D B,
        	float Percent)
        {
            // Percent is ignored; the value stays A until the animation sets B directly.
            return A;
        }
        
        /// <summary>
        /// Applies the animation value to the property as a value. That is, the
        /// property value equals the animation value.
        /// </summary>
        /// <param name="Value">The value to apply through the traits.</param>
        /// <param name="Property">The property to recieve the animation value.</param>
        public void Set(Texture2D Value, IAnimatableProperty<Texture2D> Property)
        {
            Property.AnimationValue = Value;
        }

        /// <summary>
        /// Determines if two animation values are equivalent.
        /// </summary>
        /// <param name="A">The first value.</param>
        /// <param name="B">The second value.</param>
        /// <returns>True if equal, otherwise false.</returns>
        public bool AreEqual(Texture2D A, Texture2D B)
        {
            // Reference comparison: two distinct textures holding the same pixels are not equal.
            return (A == B);
        }
    }
}
