/*
 * Base for typed animations that turn a clock time into a value of T. GetValue first maps the time
 * through GetAnimationTime, which asks the subclass for GetTotalDuration, and then samples the
 * subclass's GetValueCore. The untyped IAnimation calls are cast down to their typed overloads.
 * Instances come from Factory<TAnim>, are reset by Initialize and handed back by Dispose, so each
 * setting a subclass adds has to be reset in an Initialize override and copied in a CopyTo
 * override.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Animations
{
    public abstract class Animation<T, TAnim> : IAnimation<T>, ITimeline, IFactoryCreatable<TAnim> 
        where TAnim : Animation<T, TAnim>, new()
    {
        #region Protected properties
        /// <summary>
        /// Supplies the arithmetic on T that derived animations use, such as adding, measuring
        /// distance and interpolating.
        /// </summary>
        public abstract IAnimationValueTraits<T> Traits { get; }
        #endregion
        #region Public properties
        public IAnimatableObject TargetObject { get; set; }
        public string TargetProperty { get; set; }
        public FillBehavior FillBehavior { get; set; }
        public AnimationHandoffBehavior HandoffBehavior { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Sets the same defaults as Initialize; the new() constraint on TAnim needs a public
        /// parameterless constructor to exist.
        /// </summary>
        [Obsolete()]
        public Animation()
        {
            FillBehavior = FillBehavior.Apply;
            HandoffBehavior = AnimationHandoffBehavior.SnapshotAndReplace;
        }
        #endregion


        #region IFactoryCreatable<T> Members
        public virtual void Initialize()
        {
            FillBehavior = FillBehavior.Apply;
            HandoffBehavior = AnimationHandoffBehavior.SnapshotAndReplace;
        }
        #endregion


        #region IAnimation<T> Members
        /// <summary>
        /// An animation of a different value type is ignored without error.
        /// </summary>
        void IAnimation.Combine(IAnimation Animation)
        {
            IAnimation<T> other = Animation as IAnimation<T>;
            if (other != null)
                Combine(other);
        }

        protected abstract void Combine(IAnimation<T> Animation);

        /// <summary>
        /// CurrentValue is cast to T, so a value of another type throws InvalidCastException, and
        /// null for a value type T throws NullReferenceException.
        /// </summary>
        void IAnimation.SnapshotAndReplace(IAnimation Animation, object CurrentValue)
        {
            IAnimation<T> other = Animation as IAnimation<T>;
            if (other != null)
                SnapshotAndReplace(other, (T)CurrentValue);
        }
        protected abstract void SnapshotAndReplace(IAnimation<T> Animation, T CurrentValue);

        public ITimelineInstance CreateInstance()
        {
            return AnimationInstance<T>.Create(this);
        }

        #endregion



        #region IAnimation<T> Members
        /// <summary>
        /// Returns null for negative time, and after the end when FillBehavior is Stop; past the
        /// end otherwise it holds at the duration. Example: with a duration of 2 s, a time of 3 s
        /// gives 2 s, or null under Stop.
        /// </summary>
        public TimeSpan? GetAnimationTime(TimeSpan CurrentTime, T DefaultSource, T DefaultTarget)
        {
            TimeSpan? returnVal = null;

            if (CurrentTime >= TimeSpan.Zero) 
            {
                TimeSpan duration = GetTotalDuration(DefaultSource, DefaultTarget);
                if (CurrentTime <= duration)            // playing
                    returnVal = CurrentTime;
                else if (FillBehavior == FillBehavior.Stop)   // stopped & erased
                    returnVal = null;
                else                                    // filling
                    returnVal = duration;
            }

            return returnVal;
        }

        /// <summary>
        /// Negative time is Delayed and time within the duration is Playing. A later time is
        /// Stopped for Stop and Apply, and Filling for any other fill behavior.
        /// </summary>
        public AnimationState GetState(TimeSpan CurrentTime, T defaultSource, T defaultTarget)
        {
            AnimationState state = AnimationState.Filling;

            if (CurrentTime < TimeSpan.Zero)
                state = AnimationState.Delayed;
            else
            {
                TimeSpan duration = GetTotalDuration(defaultSource, defaultTarget);
            
                if (CurrentTime <= duration)
                    state = AnimationState.Playing;
                else if ((FillBehavior== FillBehavior.Stop)||(FillBehavior== FillBehavior.Apply))
                    state = AnimationState.Stopped;
            }

            return state;

        }

        /// <summary>
        /// A null animation time, from negative time or after a Stop, yields defaultSource rather
        /// than an animated value.
        /// </summary>
        public T GetValue(TimeSpan time, T defaultSource, T defaultTarget)
        {
            T value = default(T);
            TimeSpan? animationTime = GetAnimationTime(time, defaultSource, defaultTarget);
            if (animationTime == null)
                value = defaultSource;
            else
            {
                time = animationTime.Value;
                if (time < TimeSpan.Zero)                           // if time hasn't started
                    value = defaultSource;
                else
                    value = GetValueCore(time, defaultSource, defaultTarget);   // sample the value
            }

            return value;
        }
        #endregion


        #region Protected abstract methods
        /// <summary>
        /// A subclass may return TimeSpan.MaxValue for an animation with no end; GetAnimationTime
        /// then stays in its playing branch for every non-negative time.
        /// </summary>
        public abstract TimeSpan GetTotalDuration(T DefaultSource, T DefaultTarget);

        /// <summary>
        /// Computes the animated value at the given time.
        /// </summary>
        /// <param name="CurrentTime"></param>
        /// <param name="DefaultSource"></param>
        /// <param name="DefaultTarget"></param>
        /// <returns></returns>
        protected abstract T GetValueCore(TimeSpan CurrentTime, T DefaultSource, T DefaultTarget);
        #endregion

        #region IDisposable Members
        /// <summary>
        /// The cast succeeds only when this object is a TAnim, which holds when each concrete class
        /// passes itself as TAnim.
        /// </summary>
        public void Dispose()
        {
            Factory<TAnim>.Release((TAnim)this);
        }
        #endregion

        #region IFactoryCreatable<TAnim> Members

        /// <summary>
        /// Only the parameterless Initialize is supported; these overloads throw, so a factory call
        /// with arguments fails at once.
        /// </summary>
        public void Initialize(bool Setting)
        {
            throw new NotSupportedException();
        }

        public void Initialize(int Capacity)
        {
            throw new NotSupportedException();
        }

        public void Initialize(object A)
        {
            throw new NotSupportedException();
        }

        public void Initialize(object A, object B)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Copies only the two behaviors declared here; derived classes override it to copy their
        /// own settings.
        /// </summary>
        public virtual void CopyTo(TAnim Dest)
        {
            Dest.FillBehavior = this.FillBehavior;
            Dest.HandoffBehavior = this.HandoffBehavior;
        }
    }
}
