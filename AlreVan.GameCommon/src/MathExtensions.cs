/*
 * Extension methods for comparing floats and doubles within a tolerance, generic clamping, a
 * non-negative integer modulo, and 3D vector geometry. GetRotationTo builds a quaternion from
 * AngleBetween and AxisBetween, which catch the NaN results of floating-point edge cases and
 * replace them with usable values.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    public static class MathExtensions
    {
        /// <summary>
        /// Equality holds only when the difference is strictly below Epsilon, so an Epsilon of zero
        /// never reports equality.
        /// </summary>
        public static bool IsEqual(this double X, double Y, double Epsilon)
        {
            return (Math.Abs(X - Y) < Epsilon);
        }

        public static bool IsEqual(this float X, float Y, float Epsilon)
        {
            return (Math.Abs(X - Y) < Epsilon);
        }

        /// <summary>
        /// Greater only outside the tolerance band: with Epsilon 0.1, 1.05 is not greater than 1.0,
        /// but 1.2 is.
        /// </summary>
        public static bool IsGreaterThan(this double X, double Y, double Epsilon)
        {
            return (!X.IsEqual(Y, Epsilon) && (X > Y));
        }

        public static bool IsGreaterThan(this float X, float Y, float Epsilon)
        {
            return (!X.IsEqual(Y, Epsilon) && (X > Y));
        }

        public static bool IsLessThan(this double X, double Y, double Epsilon)
        {
            return (!X.IsEqual(Y, Epsilon) && (X < Y));
        }

        public static bool IsLessThan(this float X, float Y, float Epsilon)
        {
            return (!X.IsEqual(Y, Epsilon) && (X < Y));
        }

        /// <summary>
        /// Min is tested first, so if min exceeds max, 5.Clamp(10, 0) returns 10.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            T result = val;
            if (val.CompareTo(min) < 0) result = min;
            else if (val.CompareTo(max) > 0) result = max;
            return result;
        }

        public static Quaternion GetRotationTo(this Vector3 source, Vector3 target)
        {
            return source.GetRotationTo(target, null);
        }

        /// <summary>
        /// Source and target are struct copies, so normalizing them leaves the caller's vectors
        /// unchanged; only an angle of exactly zero gives Identity.
        /// </summary>
        public static Quaternion GetRotationTo(this Vector3 source, Vector3 target, Vector3? fallbackAxis)
        {
            source.Normalize();
            target.Normalize();

            Quaternion quat = Quaternion.Identity;
            float angle = source.AngleBetween(target);
            if (!angle.IsEqual(0.0f, float.Epsilon))
            {
                // For opposite vectors the cross product is zero; the fallback axis, or else one
                // square to source, is turned about instead.
                Vector3 axis = source.AxisBetween(target, fallbackAxis);
                quat = Quaternion.CreateFromAxisAngle(axis, angle);
            }

            return quat;
        }

        public static float AngleBetween(this Vector3 A, Vector3 B)
        {
            float angle = 0.0f;

            float dot = Vector3.Dot(A, B);

            // A NaN dot product leaves the angle at 0.
            if (!float.IsNaN(dot))
            {
                angle = (float)Math.Acos(dot);

                // dot may fall slightly outside [-1, 1] due to floating-point error
                if (float.IsNaN(angle))
                {
                    // unit vectors are the same
                    if (dot > 0)
                        // angle is 0.0f
                        angle = 0.0f;
                    else
                        // unit vectors are opposite of each other
                        // angle is PI (180 degrees)
                        angle = (float)Math.PI;
                }
            }

            return angle;
        }

        public static Vector3 AxisBetween(this Vector3 A, Vector3 B)
        {
            return A.AxisBetween(B, null);
        }

        public static Vector3 AxisBetween(this Vector3 A, Vector3 B, Vector3? fallbackAxis)
        {
            // Parallel or opposite vectors give a zero-length cross product, whose normalized
            // components are NaN, which the check below catches.
            Vector3 axis = Vector3.Cross(A, B);
            axis.Normalize();

            if (float.IsNaN(axis.X) ||
                float.IsNaN(axis.Y) ||
                float.IsNaN(axis.Z))
            {
                // Without a fallback, A is crossed with UnitX unless A lies on the X axis, where
                // UnitY is used, so the axis is square to A; e.g. A = (1,0,0) gives
                // (1,0,0)×(0,1,0) = (0,0,1).
                axis = (fallbackAxis.HasValue) ?
                    fallbackAxis.Value : Vector3.Cross(A, (A.Y != 0.0f || A.Z != 0.0f) ? Vector3.UnitX : Vector3.UnitY);
                axis.Normalize();
            }

            return axis;
        }

        public static bool IsCollinear(this Vector3 A, Vector3 B)
        {
            float? x = null;
            float? y = null;
            float? z = null;

            // A component is skipped only when it is zero in both vectors; a zero in just one
            // gives a ratio of 0 or infinity, and all ratios are compared exactly.
            if (A.X != 0.0f || B.X != 0.0f)
                x = A.X / B.X;

            if (A.Y != 0.0f || B.Y != 0.0f)
                y = A.Y / B.Y;
            if (A.Z != 0.0f || B.Z != 0.0f)
                z = A.Z / B.Z;

            bool result = true;

            if (x.HasValue && y.HasValue && x.Value != y.Value)
                result = false;

            if (x.HasValue && z.HasValue && x.Value != z.Value)
                result = false;

            if (y.HasValue && z.HasValue && y.Value != z.Value)
                result = false;

            return result;
        }

        /// <summary>
        /// Shifts negative remainders into [0, modulus) for a positive modulus: num -1 with modulus
        /// 5 gives -1 % 5 = -1, plus 5 = 4.
        /// </summary>
        public static int Mod(this int num, int modulus)
        {
            int mod = num % modulus;
            // If the modulus operator returns a negative number...
            if (mod < 0)
            {
                // Add the modulus factor to the result
                mod += modulus;
            }
            return mod;
        }
    }
}
