/*
 * Animates a value type between a start and an end resolved from the optional From, To and By,
 * falling back to the default source and target the caller passes. The length comes either from
 * Speed over the distance or from Duration. StartDelay is added in GetTotalDuration and subtracted
 * again in GetValueCore, so the base class clamps on the full span while sampling works on the
 * time after the delay. Progress goes through the optional easing function before Traits
 * interpolates.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations
{
    public abstract class FromToByAnimation<T, TAnim> : Animation<T, TAnim>
        where T : struct
        where TAnim : FromToByAnimation<T, TAnim>, new()
    {
        #region Private instance data fields
        /// <summary>
        /// Null means progress stays linear.
        /// </summary>
        private EasingFunction easingFunction;
        #endregion
        #region Public Properties
        public Nullable<T> To { get; set; }
        public Nullable<T> From { get; set; }
        public Nullable<T> By { get; set; }
        public TimeSpan StartDelay { get; set; }
        public Nullable<TimeSpan> Duration { get; set; }
        public Nullable<float> Speed { get; set; }

        public EasingFunction EasingFunction
        {
            get { return easingFunction; }
            set { easingFunction = value; }
        }
        #endregion
        #region Constructors
        public FromToByAnimation()
            : base()
        {
        }
        #endregion


        #region IFactoryCreatable<T> Members
        /// <summary>
        /// Clears every setting so an instance handed out again by the factory keeps nothing from
        /// its previous use.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            StartDelay = TimeSpan.Zero;
            To = null;
            From = null;
            By = null;
            Duration = null;
            Speed = null;
            EasingFunction = null;
        }
        #endregion


        #region Protected abstract methods definition
        /// <summary>
        /// The incoming animation is not read: this one restarts at once from the value the
        /// property has now.
        /// </summary>
        protected override void SnapshotAndReplace(IAnimation<T> Animation, T CurrentValue)
        {
            From = CurrentValue;
            StartDelay = TimeSpan.Zero;
        }

        /// <summary>
        /// Merges another animation of the same concrete type into this one; other types are
        /// ignored. A By on this one is added to the other's By, or else to the other's To. From is
        /// taken from the other when it has one.
        /// </summary>
        protected override void Combine(IAnimation<T> Animation)
        {
            if (Animation is TAnim)
            {
                TAnim other = Animation as TAnim;
                TAnim item = Factory<TAnim>.Create();

                if (By.HasValue == true)
                {
                    if (other.By.HasValue == true)
                        By = Traits.Add(other.By.Value, this.By.Value);
                    else if (other.To.HasValue == true)
                        To = Traits.Add(other.To.Value, this.By.Value);
                }
                if (other.From.HasValue == true)
                    From = other.From;
                // Two durations are summed, so 1 s and 2 s give 3 s, and two speeds are averaged,
                // so 10 and 20 give 15. A speed met by a duration leaves both unchanged.
                if (other.Duration.HasValue == true)
                {
                    if (this.Duration.HasValue == true)
                        Duration = this.Duration.Value + other.Duration.Value;
                    else if (this.Speed.HasValue == true)
                        return;
                }
                else if (other.Speed.HasValue == true)
                {
                    if (this.Speed.HasValue == true)
                    {
                        this.Speed = (this.Speed.Value + other.Speed.Value) / 2.0f;
                    }
                    else if (this.Duration.HasValue == true)
                    {
                        return;
                    }
                }
                return;
            }
            return;
        }

        public override TimeSpan GetTotalDuration(T DefaultSource, T DefaultTarget)
        {
            TimeSpan detDuration;
            GetDurationDetails(ref DefaultSource, ref DefaultTarget, out detDuration);
            // The start delay counts toward the total, so GetAnimationTime keeps returning time
            // during the delay. An unbounded duration stays unbounded.
            return detDuration == TimeSpan.MaxValue ? detDuration : detDuration + StartDelay;
        }

        #endregion
        #region Private methods
        /// <summary>
        /// From replaces the source, and To or else source plus By gives the target. Example: with
        /// From unset, By 10 and a default source of 5, the target is 15. With none of the three
        /// set the target equals the source, so nothing moves. With only From set, the caller's
        /// default target is kept.
        /// </summary>
        private void GetDurationDetails(ref T Source, ref T Target, out TimeSpan Duration)
        {
            float distance;

            if (From.HasValue == true)
                Source = From.Value;

            if (To.HasValue == true)
                Target = To.Value;
            else if (By.HasValue == true)
                Target = Traits.Add(Source, By.Value);
            else if (From.HasValue == false)
                Target = Source;

            Duration = TimeSpan.MaxValue;
            // Speed takes priority over Duration: a distance of 100 at speed 50 gives 2 s. With
            // neither set the duration stays TimeSpan.MaxValue, meaning no end.
            if (Speed.HasValue == true)
            {
                distance = Traits.DistanceBetween(Source, Target);
                // Speed must be non-zero. A zero gives an infinite or NaN number of seconds, and
                // TimeSpan.FromSeconds throws on either.
                Duration = TimeSpan.FromSeconds((distance / Speed.Value));
            }
            else if (this.Duration.HasValue == true)
                Duration = this.Duration.Value;
        }
        #endregion

        #region Protected abstract methods Defintion
        protected override T GetValueCore(TimeSpan CurrentTime, T DefaultSource, T DefaultTarget)
        {
            T value = default(T);
            {
                TimeSpan duration;
                GetDurationDetails(ref DefaultSource, ref DefaultTarget, out duration);

                if (duration == TimeSpan.MaxValue)
                {
                    if (Speed.HasValue == true)
                    {
                        return Traits.Add(DefaultSource, Speed.Value * (float)CurrentTime.TotalSeconds);
                    }
                }
                // Example: StartDelay 1 s, duration 4 s and time 3 s leave 2 s elapsed, so
                // progress is 0.5.
                CurrentTime -= StartDelay;

                if (CurrentTime < TimeSpan.Zero)
                    return DefaultSource;

                float progress;
                // A zero duration jumps straight to the target; an unbounded one stays at the
                // source.
                if (duration == TimeSpan.Zero)
                    progress = 1f;
                else if (duration == TimeSpan.MaxValue)
                    progress = 0f;
                else
                {
                    double ticks = CurrentTime.Ticks;
                    double durationTicks = duration.Ticks;
                    progress = (float)(ticks / durationTicks);
                }
                // Clamping before easing keeps the easing input between 0 and 1, even for times
                // past the end.
                progress = MathExtensions.Clamp(progress, 0f, 1f);
                if (this.EasingFunction != null)
                    progress = this.EasingFunction.Ease(progress);

                // An exact 0 or 1 returns the endpoint without calling Interpolate.
                if (progress == 0f)
                    value = DefaultSource;
                else if (progress == 1f)
                    value = DefaultTarget;
                else
                    value = Traits.Interpolate(DefaultSource, DefaultTarget, progress);
            }

            return value;

        }
        #endregion

    }
}
