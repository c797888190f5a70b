using System;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Returned by AnimationManager.StartAnimation; Completed is raised when the started
    /// animation ends (or is replaced by another animation of the same property).
    /// </summary>
    public class AnimationController
    {
        public event EventHandler<EventArgs> Completed;

        internal AnimationController(ITimelineInstance Instance)
        {
            Instance.Completed += Instance_Completed;
        }

        private void Instance_Completed(object sender, EventArgs e)
        {
            if (Completed != null)
                Completed(this, e);
        }
    }
}
