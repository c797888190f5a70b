/*
 * An animation names a property of its target object and carries fill and handoff choices. The
 * generic form adds value arithmetic through Traits. It also returns a value or a state for a
 * given time, taking defaultSource and defaultTarget alongside that time.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations {
    public interface IAnimation  : ITimeline, IDisposable {
        String TargetProperty { get; }
        IAnimatableObject TargetObject { get; set; }
        FillBehavior FillBehavior { get; set; }
        AnimationHandoffBehavior HandoffBehavior { get; set; }
        void Combine(IAnimation Animation);
        void SnapshotAndReplace(IAnimation Animation, Object CurrentValue);
    }

    public interface IAnimation<T> : IAnimation, ITimeline, IDisposable {
        IAnimationValueTraits<T> Traits { get; }
        T GetValue(TimeSpan CurrentTime, T defaultSource, T defaultTarget);
        AnimationState GetState(TimeSpan CurrentTime, T defaultSource, T defaultTarget);
    }
}
