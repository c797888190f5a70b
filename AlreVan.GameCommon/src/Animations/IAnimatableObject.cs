/*
 * Lets an animation look up a typed property on its target by name.
 */
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Animations {
    public interface IAnimatableObject {
        IAnimatableProperty<T> GetAnimatableProperty<T>(string Name);
    }
}
