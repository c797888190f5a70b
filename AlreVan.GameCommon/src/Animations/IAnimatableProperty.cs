/*
 * A property that an animation can drive. The generic form retypes the object-valued members to T
 * and adds a setter for AnimationValue. IsAnimated, Apply and ValueChanged stay untyped.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations {
    public interface IAnimatableProperty<T> : IAnimatableProperty {
        T AnimationValue { get; set; }
        T BaseValue  { get; }
        T Value { get; }
    }

    public interface IAnimatableProperty {
        event EventHandler<EventArgs> ValueChanged;

        object AnimationValue { get; }
        object BaseValue { get; }
        object Value { get; }
        Boolean IsAnimated { get; set; }
        void Apply();
    }

}
