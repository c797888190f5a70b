/*
 * Moves a position, rotation and scale from start to end values over a fixed duration, with
 * subclasses deciding how each part is interpolated for a fraction from 0 to 1. Update advances
 * elapsed time, calls the three update methods, or snaps to the end values once time is up. The
 * property setters mark the transform dirty only on a real change, and Transform rebuilds the
 * matrix lazily on its next read.
 */
using System;

using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    public abstract class TransformAnimation : ITransformAnimation
    {
        public event EventHandler AnimationComplete;
        protected Vector3 StartPosition { get; private set; }
        protected Quaternion StartRotation { get; private set; }
        protected Vector3 StartScale { get; private set; }
        protected Vector3 EndPosition { get; private set; }
        protected Quaternion EndRotation { get; private set; }
        protected Vector3 EndScale { get; private set; }
        public Vector3 Position
        {
            get { return position; }
            protected set
            {
                if (position != value)
                {
                    position = value;
                    // Only a different value marks the matrix dirty.
                    updateTransform = true;
                }
            }
        }
        public Quaternion Rotation
        {
            get { return rotation; }
            protected set
            {
                if (rotation != value)
                {
                    rotation = value;
                    updateTransform = true;
                }
            }
        }
        public Vector3 Scale
        {
            get { return scale; }
            protected set
            {
                if (scale != value)
                {
                    scale = value;
                    updateTransform = true;
                }
            }
        }
        public Matrix Transform
        {
            get
            {
                if (updateTransform)
                {
                    // Scale, then rotate, then translate.
                    transform = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(position);
                    updateTransform = false;
                }
                return transform;
            }
        }
        private Vector3 position = Vector3.Zero;
        private Quaternion rotation = Quaternion.Identity;
        private Vector3 scale = Vector3.One;
        /// <summary>
        /// Start values equal to these defaults leave the flag unset, and the identity matrix
        /// already matches them.
        /// </summary>
        private Matrix transform = Matrix.Identity;

        private TimeSpan duration;
        private TimeSpan elapsed;
        private bool updateTransform;

        public TransformAnimation(Vector3 StartPosition, Vector3 EndPosition, Quaternion StartRotation, Quaternion EndRotation, Vector3 StartScale, Vector3 EndScale, TimeSpan Duration)
        {
            this.StartPosition = StartPosition;
            this.Position = StartPosition;
            this.EndPosition = EndPosition;
            this.StartRotation = StartRotation;
            this.Rotation = StartRotation;
            this.EndRotation = EndRotation;
            this.StartScale = StartScale;
            this.Scale = StartScale;
            this.EndScale = EndScale;
            this.duration = Duration;
        }
        public bool Update(GameTime gameTime)
        {
            elapsed += gameTime.ElapsedGameTime;
            // When the animation finishes, the values settle on the end values, and
            // AnimationComplete is raised. It is raised again on each later Update call.
            if (elapsed >= duration)
            {
                this.Position = EndPosition;
                this.Rotation = EndRotation;
                this.Scale = EndScale;
                if (AnimationComplete != null)
                {
                    AnimationComplete(this, EventArgs.Empty);
                }
            }
            else
            {
                // For example, 250 ms elapsed of 1000 ms gives 0.25.
                float percent = (float)elapsed.TotalMilliseconds / (float)duration.TotalMilliseconds;
                UpdatePosition(percent);
                UpdateRotation(percent);
                UpdateScale(percent);
            }


            // True while a changed value has not yet been read back through Transform.
            return updateTransform;
        }

        protected abstract void UpdatePosition(float Percent);
        protected abstract void UpdateRotation(float Percent);
        protected abstract void UpdateScale(float Percent);
    }
}
