using System;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// The clock of a running timeline. CurrentTime is null until the first update, which starts
    /// it at zero; Completed is raised once, when the instance ends, is stopped or is replaced.
    /// </summary>
    public abstract class AnimationInstance : ITimelineInstance
    {
        public TimeSpan? CurrentTime { get; set; }
        public bool IsPaused { get; set; }
        public event EventHandler<EventArgs> Completed;
        public AnimationState State { get; protected set; }
        internal bool IsCompleted { get; private set; }

        public abstract void AttachTo(IAnimatableObject Object);

        public void Stop()
        {
            if (!IsCompleted)
            {
                OnStop();
                Complete();
            }
        }

        internal void Update(TimeSpan Elapsed)
        {
            if (IsPaused || IsCompleted)
                return;
            CurrentTime = CurrentTime.HasValue ? CurrentTime.Value + Elapsed : TimeSpan.Zero;
            OnUpdate(Elapsed);
        }

        protected abstract void OnUpdate(TimeSpan Elapsed);

        protected abstract void OnStop();

        protected void Complete()
        {
            IsCompleted = true;
            State = AnimationState.Stopped;
            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }
    }
}
