/*
 * Groups child timelines into one composite that is itself an ITimeline, so timelines can nest;
 * CreateInstance passes the composite to TimelineInstance.Create to get a playable instance.
 */
using System.Collections.Generic;

namespace AlreVan.GameCommon.Animations
{
    public class Timeline : ITimeline
    {
        public IEnumerable<ITimeline> Timelines
        {
            get { return timelines; }
        }
        List<ITimeline> timelines;

        public Timeline(IEnumerable<ITimeline> Animations)
        {
            // Copies the given sequence into a private list, so later changes to the caller's
            // collection do not show here.
            this.timelines = new List<ITimeline>(Animations);
        }
        public Timeline()
        {
            this.timelines = new List<ITimeline>();
        }

        public ITimelineInstance CreateInstance()
        {
            return TimelineInstance.Create(this);
        }
        public void Add(ITimeline Animation)
        {
            timelines.Add(Animation);
        }
    }
}
