using System;
using System.Collections.Generic;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Drives one IAnimation&lt;T&gt; into a property of its target. The source is the property's
    /// value when the instance starts; a property already driven by another instance is handed
    /// over according to the new animation's HandoffBehavior, and the old instance completes.
    /// </summary>
    public class AnimationInstance<T> : AnimationInstance
    {
        // Which instance drives each property; only the game thread touches animations.
        private static readonly Dictionary<IAnimatableProperty<T>, AnimationInstance<T>> owners = new Dictionary<IAnimatableProperty<T>, AnimationInstance<T>>();

        private IAnimation<T> animation;
        private IAnimatableObject target;
        private IAnimatableProperty<T> property;
        private T source;

        public static AnimationInstance<T> Create(IAnimation<T> Animation)
        {
            AnimationInstance<T> instance = new AnimationInstance<T>();
            instance.animation = Animation;
            return instance;
        }

        /// <summary>
        /// The animation's own TargetObject, when set, wins over the given object.
        /// </summary>
        public override void AttachTo(IAnimatableObject Object)
        {
            target = animation.TargetObject ?? Object;
        }

        protected override void OnUpdate(TimeSpan Elapsed)
        {
            if (property == null)
            {
                property = target == null ? null : target.GetAnimatableProperty<T>(animation.TargetProperty);
                if (property == null)
                {
                    // Nothing to animate.
                    Finish();
                    return;
                }
                AnimationInstance<T> previous;
                if (owners.TryGetValue(property, out previous))
                {
                    if (animation.HandoffBehavior == AnimationHandoffBehavior.Combine)
                        animation.Combine(previous.animation);
                    else if (animation.HandoffBehavior == AnimationHandoffBehavior.SnapshotAndReplace)
                        animation.SnapshotAndReplace(previous.animation, property.Value);
                    previous.Finish();
                }
                owners[property] = this;
                source = property.Value;
            }

            TimeSpan time = CurrentTime.Value;
            animation.Traits.Set(animation.GetValue(time, source, source), property);
            if (!property.IsAnimated)
                property.IsAnimated = true;

            State = animation.GetState(time, source, source);
            if (State == AnimationState.Stopped)
            {
                // Apply and Hold keep the final value as the new base value; Stop reverts to it.
                if (animation.FillBehavior != FillBehavior.Stop)
                    property.Apply();
                Release();
                Finish();
            }
        }

        protected override void OnStop()
        {
            if (property != null)
                Release();
            animation.Dispose();
        }

        private void Release()
        {
            property.IsAnimated = false;
            owners.Remove(property);
        }

        /// <summary>
        /// Ends without touching the property (it is released already, or taken over) and returns
        /// the animation to its pool.
        /// </summary>
        private void Finish()
        {
            animation.Dispose();
            Complete();
        }
    }
}
