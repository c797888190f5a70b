/*
 * Supplies the arithmetic, interpolation, distance and equality that animation code needs for
 * Vector3 values, and writes results into a property's animation layer.
 */
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations
{
    public class Vector3AnimationValueTraits : IAnimationValueTraits<Vector3>
    {
        public Vector3 Add(Vector3 A, Vector3 B)
        {
            return A + B;
        }

        public Vector3 Add(Vector3 A, float Units)
        {
            // Units is added to every component, e.g. (1, 2, 3) plus 2 gives (3, 4, 5).
            return A + (Vector3.One * Units);
        }

        public Vector3 Subtract(Vector3 A, Vector3 B)
        {
            return A - B;
        }

        public Vector3 Scale(Vector3 A, float Factor)
        {
            return A * Factor;
        }

        public float DistanceBetween(Vector3 A, Vector3 B)
        {
            return (A - B).Length();
        }

        public Vector3 Interpolate(Vector3 A, Vector3 B, float Percent)
        {
            return Vector3.Lerp(A, B, Percent);
        }

        public void Set(Vector3 Value, IAnimatableProperty<Vector3> Property)
        {
            // This writes the animation layer, which shows through the property's Value only while
            // the property is animated.
            Property.AnimationValue = Value;
        }

        public bool AreEqual(Vector3 A, Vector3 B)
        {
            // Equality is exact per component, with no tolerance.
            return A == B;
        }
    }
}
