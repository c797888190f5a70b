namespace AlreVan.GameCommon.Animations {
    /// <summary>
    /// A conceptual time model.
    /// </summary>
    public interface ITimeline {
        /// <summary>
        /// One timeline can make many instances, each with its own clock.
        /// </summary>
        ITimelineInstance CreateInstance();
    }
}
