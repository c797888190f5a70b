/*
 * Base for animation transitions: the internal Initialize, Update and Uninitialize calls each pass
 * the AnimationManager to a protected virtual hook, so a subclass overrides only the hooks it
 * needs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>Defines an animation transition.</summary>
    public abstract class AnimationTransition
    {
        /// <summary>Gets or sets the animation instance.</summary>
        protected internal AnimationInstance AnimationInstance { get; set; }

        internal void Initialize(AnimationManager AnimationManager)
        {
            this.OnInitialize(AnimationManager);
        }

        internal void Update(AnimationManager AnimationManager)
        {
            this.OnUpdate(AnimationManager);
        }

        internal void Uninitialize(AnimationManager AnimationManager)
        {
            this.OnUninitialize(AnimationManager);
        }

        /// <summary>
        /// The three hooks default to doing nothing, so a subclass that overrides none of them has
        /// no effect on the animation.
        /// </summary>
        protected virtual void OnInitialize(AnimationManager animationManager) {}

        protected virtual void OnUpdate(AnimationManager animationManager) {}

        protected virtual void OnUninitialize(AnimationManager animationManager) {}
    }
}
