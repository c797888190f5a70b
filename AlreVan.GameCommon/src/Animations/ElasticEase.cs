using System;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Creates springy handoffs at the end of animations, overshooting the target
    /// value a bit or many times depending on the parameters passed.
    /// </summary>
    /// <remarks>
    /// See http://msdn2.microsoft.com/en-us/library/aa348592(VS.96).aspx for examples.
    /// </remarks>
    public class ElasticEase : EasingFunction
    {
        #region Properties

        /// <summary>
        /// Gets or sets the number of times the animation should overshoot its
        /// target before reaching a stationary state.
        /// </summary>
        public int Oscillations { get; set; }

        /// <summary>
        /// Gets or sets a value specifying the relative stiffness of the spring
        /// that's applied to the animating object.
        /// </summary>
        public float Springiness { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ElasticEase class.
        /// </summary>
        public ElasticEase()
        {
            Oscillations = 3;
            Springiness = 3;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, implements the "ease-in" function
        /// for a custom easing function class.
        /// </summary>
        /// <param name="normalizedTime">
        /// Normalized time (i.e. progress) of the transition.
        /// </param>
        /// <returns>
        /// Output of the easing function, given normalized time as input.
        /// </returns>
        protected override float EaseIn(float normalizedTime)
        {
            // Negative property values are clamped to 0, so they act the same as 0.
            float oscillations = Math.Max(0, Oscillations);
            float springiness = Math.Max(0, Springiness);

            // The extra 0.25 of a cycle ends the sine at its peak, for example at t=1 with 3
            // oscillations sin(2π·3.25) = 1, so the output reaches 1 exactly.
            float expo = oscillations + (0.25f);
            float power = springiness == 0 ?
                normalizedTime : // Approaches a straight line with slope 1 as springiness --> 0
                (float)((1 - Math.Exp(springiness * normalizedTime)) / (1 - Math.Exp(springiness)));
            return (float)(power * Math.Sin(2 * Math.PI * expo * normalizedTime));
        }

        #endregion
    }
}
