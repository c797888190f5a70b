using System;

// ReSharper disable once CheckNamespace
// Intentionally left in the same namespace as the original project file to "upgrade" it to the new XNA 4.0 Framework
namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Easing function base implementation
    /// </summary>
    public abstract partial class EasingFunction
    {
        #region IEasingFunction Members

        /// <summary>
        /// Raised when the Mode property has changed
        /// </summary>
        public event EventHandler ModeChanged;
        /// <summary>
        /// Raised when the operation of the easing function is changed
        /// </summary>
        public event EventHandler OperationChanged;
        /// <summary>
        /// Gets/sets the easing function mode
        /// </summary>
        private EasingMode _mode;
        public EasingMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    OnModeChangedInternal();
                }
            }
        }

        /// <summary>
        /// Defines a normalized operation that represents a portion of a single animation cycle
        /// </summary>
        /// <param name="Time">The point in time the operation is to be evaluated at, must be in range 0 .. 1</param>
        protected abstract float EaseIn(float Time);
        #endregion

        #region Protected functions
        /// <summary>
        /// The first half runs EaseIn at double speed and the second half runs EaseOut, each scaled
        /// into half the output range, so at Time 0.5 the result is 0.5.
        /// </summary>
        protected virtual float EaseInOut(float Time)
        {
            if (Time < 0.5f)
            {
                return EaseIn(Time * 2) * 0.5f;
            }
            else
            {
                return EaseOut(Time * 2 - 1.0f) * 0.5f + 0.5f;
            }
        }

        /// <summary>
        /// Mirrors EaseIn in both time and value, so it starts fast and ends slow.
        /// </summary>
        protected virtual float EaseOut(float Time)
        {
            return 1 - EaseIn(1 - Time);
        }
        #endregion

        #region Raising events
        /// <summary>
        /// Raised only when Mode actually changes, because the setter skips equal values.
        /// </summary>
        protected virtual void OnModeChangedInternal()
        {
            if (ModeChanged != null)
            {
                ModeChanged(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
