/*
 * Keeps two layers of a value: a base value set through Value, and an animation value written
 * through the IAnimatableProperty<T> interface. Value returns the animation value only while
 * IsAnimated is true, and the base value otherwise. ValueChanged fires when the value that Value
 * reads may have changed: a base change while not animated, an animation write while animated, or
 * IsAnimated being set to true. Apply copies the animation value into the base value.
 */
using System;

namespace AlreVan.GameCommon.Animations
{
    public class AnimatableProperty<T> : IAnimatableProperty<T>, IAnimatableProperty
    {
        public event EventHandler<EventArgs> ValueChanged;
        
        private T baseValue;
        private T animationValue;
        private bool isAnimated;
        private IAnimationValueTraits<T> traits;

        public AnimatableProperty()
        {
            // Traits for T are looked up once per instance, and the Value setter needs them for
            // its equality test.
            traits = AnimationValueTraits.FindTraits<T>();
        }

        public AnimatableProperty(T Value) : this()
        {
            this.animationValue = Value;
            this.baseValue = Value;
        }

        object IAnimatableProperty.BaseValue
        {
            get
            {
                return baseValue;
            }
        }

        bool IAnimatableProperty.IsAnimated
        {
            get
            {
                return isAnimated;
            }
            set
            {
                // Setting IsAnimated to false raises no event, even though Value then switches
                // back to the base value.
                isAnimated = value;
                if (isAnimated && ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        object IAnimatableProperty.AnimationValue
        {
            get
            {
                return animationValue;
            }
        }

        T IAnimatableProperty<T>.BaseValue
        {
            get
            {
                return baseValue;
            }
        }

        T IAnimatableProperty<T>.AnimationValue
        {
            get
            {
                return animationValue;
            }
            set
            {
                animationValue = value;
                if (isAnimated && ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        public T Value
        {
            get
            {
                // Return correct property
                if (!isAnimated)
                {
                    return baseValue;
                }
                else
                {
                    return animationValue;
                }
            }
            set
            {
                // If the traits judge the new value equal to the current base value, nothing
                // changes and no event is raised, whether or not the property is animated.
                if (!traits.AreEqual(baseValue, value))
                {
                    baseValue = value;
                    if (!isAnimated && ValueChanged != null)
                    {
                        ValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        object IAnimatableProperty.Value
        {
            get
            {
                return this.Value;
            }
        }

        void IAnimatableProperty.Apply()
        {
            // Apply raises no event. Because the base value now matches the animation value, Value
            // reads the same after IsAnimated is cleared.
            this.baseValue = animationValue;
        }
    }
}
