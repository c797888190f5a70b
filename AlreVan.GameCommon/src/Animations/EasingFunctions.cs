using System;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Base easing curve. Subclasses define only EaseIn; EaseOut and EaseInOut are built from it by
    /// reflection.
    /// </summary>
    public abstract partial class EasingFunction
    {
        public float Ease(float Time)
        {
            switch (Mode)
            {
                case EasingMode.EaseIn:
                    return EaseIn(Time);

                case EasingMode.EaseOut:
                    // Mirror of EaseIn. Example: EaseIn(t)=t² gives EaseOut(0.5)=1-0.25=0.75.
                    return (1.0f - EaseIn(1.0f - Time));

                case EasingMode.EaseInOut:
                    // Each half runs EaseIn at double speed, scaled to half height, and the two
                    // halves meet at 0.5.
                    if (Time <= 0.5)
                        return 0.5f * EaseIn(2 * Time);
                    else
                        return 0.5f + 0.5f * (1.0f - EaseIn(2 * (1.0f - Time)));

                default:
                    // Throws for a Mode outside the three defined values.
                    throw new InvalidOperationException();
            }
        }
    }

    public class BounceEase : EasingFunction
    {
        public int Bounces { get; set; }

        public float Bounciness { get; set; }

        public BounceEase()
        {
            Bounces = 3;
            Bounciness = 2.0f;
        }

        protected override float EaseIn(float normalizedTime)
        {
            float t = MathExtensions.Clamp(normalizedTime, 0f, 1f);
            // A negative Bounces is treated as zero.
            double numBounces = Math.Max(0.0, Bounces);

            // Fixes the expected value to (1,1).
            float b = Bounciness;
            // A ratio of 1 or less would divide by zero in (1-b), so it is raised just above 1.
            if (b <= 1.0f) b = 1.01f;
            float scale_factor = (float)Math.Pow(b, numBounces);

            // Total Duration, calculated by adding the total duration of each bounce.
            float TD = ((1 - scale_factor) / (1 - b)) + scale_factor * 0.5f;

            // New normalized time, based on total duration.
            float nt = t * TD;

            // Number of bounces with this configuration.
            float flr = (float)Math.Floor(Math.Log(-nt * (1 - b) + 1, b));

            // Starting time for this bounce
            float t1 = (1 - (float)Math.Pow(b, flr)) / (1 - b);

            // Finishing time for this bounce
            float t2 = (1 - (float)Math.Pow(b, flr + 1)) / (1 - b);

            // Middle time for this bounce
            float th = (t1 + t2) / 2;

            // Soon to be a number between 0 and 1.
            float N = (nt - th) / (t2 - th);

            // Number of bounces in total at the current time.
            float bn = (float)Math.Pow(1 / b, (numBounces - flr));

            return (bn * (1 - N * N));
        }
    }
}
