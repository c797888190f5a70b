/*
 * Supplies the per-type arithmetic that animations need. FindTraits picks an implementation by
 * exact comparison of the requested type. The quaternion implementation adds, subtracts and scales
 * component-wise, interpolates by spherical interpolation and measures distance as an angle in
 * degrees. Callers ask for IAnimationValueTraits<T> once and then use it to blend, step and
 * compare values of that type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace AlreVan.GameCommon.Animations
{
    public static class AnimationValueTraits
    {
        /// <summary>
        /// Finds the approprite traits object for the value with the given type.
        /// </summary>
        /// <typeparam name="T">The type of the value with which to find traits.</typeparam>
        /// <returns>A traits object describing values of the type given by the type parameter.</returns>
        public static IAnimationValueTraits<T> FindTraits<T>()
        {
            // Stays null for any type not matched below, such as int or Vector4, so callers must
            // handle a null result.
            IAnimationValueTraits<T> traits = null;

            // Types are compared exactly, so a subclass of Texture2D finds no traits. Once a
            // branch matches, the as cast cannot fail, because that concrete class implements the
            // interface for that very T.
            if (typeof(T) == typeof(Vector3))
                traits = new Vector3AnimationValueTraits() as IAnimationValueTraits<T>;
            else if (typeof(T) == typeof(Vector2))
                traits = new Vector2AnimationValueTraits() as IAnimationValueTraits<T>;
            else if (typeof(T) == typeof(Color))
                traits = new ColorAnimationValueTraits() as IAnimationValueTraits<T>;
            else if (typeof(T) == typeof(float))
                traits = new SingleAnimationValueTraits() as IAnimationValueTraits<T>;
            else if (typeof(T) == typeof(Texture2D))
                traits = new Texture2DAnimationValueTraits() as IAnimationValueTraits<T>;
            else if (typeof(T) == typeof(Quaternion))
                traits = new QuaternionAnimationValueTraits() as IAnimationValueTraits<T>;

            return traits;
        }

    }

    public class QuaternionAnimationValueTraits : IAnimationValueTraits<Quaternion>
    {
#region IAnimationValueTraits<Quaternion> Members

        public Quaternion Add(Quaternion A, Quaternion B)
        {
            return Quaternion.Add(A, B);           
        }

        public Quaternion Add(Quaternion A, float Units)
        {
            return A;
        }

        public Quaternion Subtract(Quaternion A, Quaternion B)
        {
            return Quaternion.Subtract(A, B);
        }

        public Quaternion Scale(Quaternion A, float Factor)
        {
            return Quaternion.Multiply(A, Factor);
        }

        /// <summary>
        /// Rotates the unit X axis by each quaternion and takes the angle between the two results,
        /// converted to degrees by MathHelper.ToDegrees. For example, identity against a 90° turn
        /// about Z sends UnitX to UnitX and UnitY, a right angle, while a turn about X alone leaves
        /// UnitX fixed and gives 0.
        /// </summary>
        public float DistanceBetween(Quaternion A, Quaternion B)
        {
            Vector3 dirA = Vector3.Transform(Vector3.UnitX, A);
            Vector3 dirB = Vector3.Transform(Vector3.UnitX, B);

            float angle = MathExtensions.AngleBetween(dirA, dirB);

            return MathHelper.ToDegrees(angle);
        }

        public Quaternion Interpolate(Quaternion A, Quaternion B, float Percent)
        {
            return Quaternion.Slerp(A,B,Percent);
        }

        public void Set(Quaternion Value, IAnimatableProperty<Quaternion> Property)
        {
            Property.AnimationValue = Value;
        }

        /// <summary>
        /// Compares components exactly with no tolerance, so a quaternion and its negation count as
        /// different even though both describe the same rotation.
        /// </summary>
        public bool AreEqual(Quaternion A, Quaternion B)
        {
            return A == B;
        }

#endregion
    }
}
