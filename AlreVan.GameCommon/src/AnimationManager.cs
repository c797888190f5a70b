using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Runs every started animation, advancing it by the elapsed game time each Update. Needs no
    /// Initialize (the game adds it after its own Initialize, so it never gets one).
    /// </summary>
    public class AnimationManager : GameComponent
    {
        private List<AnimationInstance> instances = new List<AnimationInstance>();
        private List<AnimationTransition> transitions = new List<AnimationTransition>();

        public AnimationManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Starts on the next Update, so Completed can be subscribed to on the returned controller
        /// first. An optional transition is updated while the animation runs.
        /// </summary>
        public AnimationController StartAnimation(ITimeline Animation, IAnimatableObject Target, AnimationTransition Transition = null)
        {
            AnimationInstance instance = (AnimationInstance)Animation.CreateInstance();
            instance.AttachTo(Target);
            instances.Add(instance);
            if (Transition != null)
            {
                Transition.AnimationInstance = instance;
                Transition.Initialize(this);
                transitions.Add(Transition);
            }
            return new AnimationController(instance);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Completed handlers may start animations; those are added at the end and start now.
            for (int i = 0; i < instances.Count; i++)
            {
                instances[i].Update(gameTime.ElapsedGameTime);
            }
            instances.RemoveAll(instance => instance.IsCompleted);

            for (int i = transitions.Count - 1; i >= 0; i--)
            {
                if (transitions[i].AnimationInstance.IsCompleted)
                {
                    transitions[i].Uninitialize(this);
                    transitions.RemoveAt(i);
                }
                else
                {
                    transitions[i].Update(this);
                }
            }
        }
    }
}
