/*
 * Supplies the arithmetic, interpolation, distance and equality that animation code needs for
 * Vector2 values, and writes results into a property's animation layer.
 */
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations
{
    public class Vector2AnimationValueTraits : IAnimationValueTraits<Vector2>
    {
        public Vector2 Add(Vector2 A, Vector2 B)
        {
            return A + B;
        }

        public Vector2 Add(Vector2 A, float Units)
        {
            // Units is added to every component, e.g. (1, 2) plus 3 gives (4, 5).
            return A + (Vector2.One * Units);
        }

        public Vector2 Subtract(Vector2 A, Vector2 B)
        {
            return A - B;
        }

        public Vector2 Scale(Vector2 A, float Factor)
        {
            return A * Factor;
        }

        public float DistanceBetween(Vector2 A, Vector2 B)
        {
            return (A - B).Length();
        }

        public Vector2 Interpolate(Vector2 A, Vector2 B, float Percent)
        {
            return Vector2.Lerp(A, B, Percent);
        }

        public void Set(Vector2 Value, IAnimatableProperty<Vector2> Property)
        {
            // This writes the animation layer, which shows through the property's Value only while
            // the property is animated.
            Property.AnimationValue = Value;
        }

        public bool AreEqual(Vector2 A, Vector2 B)
        {
            // Equality is exact per component, with no tolerance.
            return A == B;
        }
    }
}
