using System;

namespace AlreVan.GameCommon.Animations {
        /// <summary>
    /// The VisibleTimeline interface represents a Timeline instance clock.
    /// </summary>
    public interface ITimelineInstance {
        /// <summary>
        /// The CurrentTime property is used as the current position in the timeline
        /// instance.
        /// </summary>
        TimeSpan? CurrentTime { get; set; }
        /// <summary>
        /// The IsPaused property determines whether a Timeline is paused or not.
        /// </summary>
        Boolean IsPaused { get; set; }
        /// <summary>
        /// The event is fired when the Timeline instance is completed.
        /// </summary>
        event EventHandler<EventArgs> Completed;
        /// <summary>
        /// The State property defines the current state of the timeline
        /// </summary>
        AnimationState State { get; }
        /// <summary>
        /// Attach a VisibleTimeline instance to an IAnimationTarget, which,
        /// in Bklaster is a visual
        /// </summary>
        void AttachTo(IAnimatableObject Object);
        /// <summary>
        /// Stop a VisibleTimeline
        /// </summary>
        void Stop();
    }


}
