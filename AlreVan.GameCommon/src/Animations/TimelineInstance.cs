/*
 * Child instances are created lazily from the timeline's enumerator, attached to the stored target
 * and updated through this instance's own clock; the timeline completes once the enumerator runs
 * out, and stopping it stops only the running child.
 */
using System;
using System.Collections.Generic;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Runs a Timeline's children one after another on the same target; each child starts when
    /// the one before it completes, from the values that one left.
    /// </summary>
    public class TimelineInstance : AnimationInstance
    {
        /// <summary>
        /// Advanced forward only and never reset, so each child starts at most once per instance.
        /// </summary>
        private IEnumerator<ITimeline> children;
        private AnimationInstance current;
        private IAnimatableObject target;

        public static TimelineInstance Create(Timeline Timeline)
        {
            TimelineInstance instance = new TimelineInstance();
            instance.children = Timeline.Timelines.GetEnumerator();
            return instance;
        }

        public override void AttachTo(IAnimatableObject Object)
        {
            target = Object;
        }

        protected override void OnUpdate(TimeSpan Elapsed)
        {
            State = AnimationState.Playing;
            if (current != null)
                current.Update(Elapsed);
            // A child that completes on its first update, such as one with no matching property,
            // is skipped within the same update.
            while (current == null || current.IsCompleted)
            {
                if (!children.MoveNext())
                {
                    Complete();
                    return;
                }
                current = (AnimationInstance)children.Current.CreateInstance();
                current.AttachTo(target);
                // Starts the child's clock at zero; time left over from the previous child is not
                // carried into it.
                current.Update(TimeSpan.Zero);
            }
        }

        protected override void OnStop()
        {
            if (current != null)
                current.Stop();
        }
    }
}
