using System;
// ReSharper disable once CheckNamespace
// Intentionally left in the same namespace as the original project file to "upgrade" it to the new XNA 4.0 Framework
namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Defines the required aritmetric operations to support animationss
    /// </summary>
    public class SingleAnimationValueTraits : IAnimationValueTraits<float>
    {
        #region IAnimationValueTraits<float> Members

        /// <summary>
        /// Float arithmetic used by the animation system to step and blend single values.
        /// </summary>
        public float Add(float A, float B)
        {
            return A + B;
        }

        public float Subtract(float A, float B)
        {
            return A - B;
        }

        public float Scale(float A, float Factor)
        {
            return A * Factor;
        }

        public float DistanceBetween(float A, float B)
        {
            return Math.Abs(A - B);
        }

        /// <summary>
        /// Percent 0 gives A and 1 gives B. For example, A=2, B=6, Percent=0.25 gives 3.
        /// </summary>
        public float Interpolate(float A, float B, float Percent)
        {
            return A + (B - A) * Percent;
        }

        public void Set(float Value, IAnimatableProperty<float> Property)
        {
            Property.AnimationValue = Value;
        }

        /// <summary>
        /// Exact float comparison, with no tolerance.
        /// </summary>
        public bool AreEqual(float A, float B)
        {
            return A == B;
        }

        #endregion
    }
}
