using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Animates from From (or the current value) to To, or to source plus By, over Duration or at
    /// Speed, with optional easing and a start delay.
    /// </summary>
    public abstract class FromToByAnimation<T, TAnim> : Animation<T, TAnim>
        where T : struct
        where TAnim : FromToByAnimation<T, TAnim>, new()
    {
        #region Private instance data fields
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
        /// Resets every field so an instance reused from the pool carries nothing over from its
        /// last use.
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
        /// Restarts from the value currently shown, with no delay, so the handoff does not jump.
        /// </summary>
        protected override void SnapshotAndReplace(IAnimation<T> Animation, T CurrentValue)
        {
            From = CurrentValue;
            StartDelay = TimeSpan.Zero;
        }

        protected override void Combine(IAnimation<T> Animation)
        {
            if (Animation is TAnim)
            {
                TAnim from = Animation as TAnim;
                // The pooled instance fetched here is never used or released.
                TAnim item = Factory<TAnim>.Create();

                // A By on this animation is added to the other's By, or else to its To.
                if (By.HasValue == true)
                {
                    if (from.By.HasValue == true)
                        By = Traits.Add(from.By.Value, this.By.Value);
                    else if (from.To.HasValue == true)
                        To = Traits.Add(from.To.Value, this.By.Value);
                }
                if (from.From.HasValue == true)
                    From = from.From;
                // Durations add together. Two speeds are averaged, for example 4 and 6 give 5.
                // When one side has a duration and the other a speed, nothing is changed.
                if (from.Duration.HasValue == true)
                {
                    if (this.Duration.HasValue == true)
                        Duration = this.Duration.Value + from.Duration.Value;
                    else if (this.Speed.HasValue == true)
                        return;
                }
                else if (from.Speed.HasValue == true)
                {
                    if (this.Speed.HasValue == true)
                    {
                        this.Speed = (this.Speed.Value + from.Speed.Value) / 2.0f;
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
        /// Target resolves in order To, then Source+By; with none of To, By or From it equals
        /// Source. Speed wins over Duration. With neither set, the duration is TimeSpan.MaxValue,
        /// meaning unbounded.
        /// </summary>
        private void GetDurationDetails(ref T Source, ref T Target, out TimeSpan Duration)
        {
            T b;
            float num;

            if (From.HasValue == true)
                Source = From.Value;

            if (To.HasValue == true)
                Target = To.Value;
            else if (By.HasValue == true)
            {
                b = By.Value;
                Target = Traits.Add(Source, b);
            }
            else if (From.HasValue == false)
                Target = Source;

            Duration = TimeSpan.MaxValue;
            if (Speed.HasValue == true)
            {
                num = Traits.DistanceBetween(Source, Target);
                // Duration is distance divided by speed. Example: distance 100, speed 50 gives 2s.
                // A speed of zero gives an infinite value, which FromSeconds rejects.
                Duration = TimeSpan.FromSeconds((num / Speed.Value));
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

                // With an unbounded duration and a speed, the value grows without end at Speed
                // units per second from the source.
                if (duration == TimeSpan.MaxValue)
                {
                    if (Speed.HasValue == true)
                    {
                        float num2;
                        num2 = Speed.Value * (float)CurrentTime.TotalSeconds;
                        return Traits.Add(DefaultSource, num2);
                    }
                }
                CurrentTime -= StartDelay;

                if (CurrentTime < TimeSpan.Zero)
                    return DefaultSource;

                float num;
                // A zero duration jumps straight to the end, which avoids dividing by zero.
                if (duration == TimeSpan.Zero)
                    num = 1f;
                else if (duration == TimeSpan.MaxValue)
                    num = 0f;
                else
                {
                    double ticks = CurrentTime.Ticks;
                    double num4 = duration.Ticks;
                    num = (float)(ticks / num4);
                }
                // Clamped before easing so the easing curve only ever sees 0..1.
                num = MathExtensions.Clamp(num, 0f, 1f);
                if (this.EasingFunction != null)
                    num = this.EasingFunction.Ease(num);

                // Exact 0 and 1 return the endpoints unchanged, skipping interpolation.
                if (num == 0f)
                    value = DefaultSource;
                else if (num == 1f)
                    value = DefaultTarget;
                else
                    value = Traits.Interpolate(DefaultSource, DefaultTarget, num);
            }

            return value;

        }
        #endregion

    }
}
