using Microsoft.Xna.Framework;

using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// A perspective camera placed by Position and Rotation, looking down its local -Z axis.
    /// Any change invalidates it; Update clears IsInvalidated, and the matrices are rebuilt when
    /// next read.
    /// </summary>
    public abstract class Camera : IAnimatableObject
    {
        private Vector3 _position;
        private Quaternion _rotation = Quaternion.Identity;
        private float _viewAngle = MathHelper.PiOver4;
        private float _aspectRatio = 1280f / 720f;
        private float _nearPlane = 0.1f;
        private float _farPlane = 1000f;

        private Matrix _view = Matrix.Identity;
        private Matrix _viewI = Matrix.Identity;
        private Matrix _projection = Matrix.Identity;
        private bool _matricesAreStale = true;

        /// <summary>
        /// Calls Reset, so a subclass's Reset runs before its own constructor body.
        /// </summary>
        public Camera()
        {
            Reset();
        }

        #region Properties

        public Matrix View { get { UpdateMatrices(); return _view; } }
        /// <summary>
        /// The inverse of View: the camera's own world transform.
        /// </summary>
        public Matrix ViewI { get { UpdateMatrices(); return _viewI; } }
        public Matrix Projection { get { UpdateMatrices(); return _projection; } }
        /// <summary>
        /// The camera's right direction in world space.
        /// </summary>
        public Vector3 Right { get { return Vector3.Transform(Vector3.Right, _rotation); } }

        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; OnWorldTransformUpdated(); }
        }

        public Quaternion Rotation
        {
            get { return _rotation; }
            set { _rotation = value; OnWorldTransformUpdated(); }
        }

        /// <summary>
        /// Set in degrees, read in radians (the value the projection and Math.Tan use).
        /// </summary>
        public float ViewAngle
        {
            get { return _viewAngle; }
            set { _viewAngle = MathHelper.ToRadians(value); Invalidate(); }
        }

        public float AspectRatio
        {
            get { return _aspectRatio; }
            set { _aspectRatio = value; Invalidate(); }
        }

        public float NearPlane
        {
            get { return _nearPlane; }
            set { _nearPlane = value; Invalidate(); }
        }

        public float FarPlane
        {
            get { return _farPlane; }
            set { _farPlane = value; Invalidate(); }
        }

        /// <summary>
        /// Width and height of the view at the focal distance, as a subclass frames it.
        /// </summary>
        public float Width { get; set; }
        public float Height { get; set; }

        protected bool IsInvalidated { get; private set; }

        #endregion

        #region Methods

        protected void Invalidate()
        {
            IsInvalidated = true;
            _matricesAreStale = true;
        }

        protected virtual void OnWorldTransformUpdated()
        {
            Invalidate();
        }

        public virtual void Update(GameTime GameTime)
        {
            IsInvalidated = false;
        }

        /// <summary>
        /// Back to the origin with no rotation; the view angle and aspect ratio stay.
        /// </summary>
        public virtual void Reset()
        {
            _position = Vector3.Zero;
            _rotation = Quaternion.Identity;
            OnWorldTransformUpdated();
        }

        public abstract void PitchBy(float Angle);

        public abstract void YawBy(float Angle);

        private void UpdateMatrices()
        {
            if (_matricesAreStale)
            {
                _viewI = Matrix.CreateFromQuaternion(_rotation) * Matrix.CreateTranslation(_position);
                _view = Matrix.Invert(_viewI);
                _projection = Matrix.CreatePerspectiveFieldOfView(_viewAngle, _aspectRatio, _nearPlane, _farPlane);
                _matricesAreStale = false;
            }
        }

        #endregion

        #region Animation

        /// <summary>
        /// The camera itself has no animatable properties; subclasses add theirs.
        /// </summary>
        protected virtual IAnimatableProperty<T> GetAnimatableProperty<T>(string PropertyName)
        {
            return null;
        }

        IAnimatableProperty<T> IAnimatableObject.GetAnimatableProperty<T>(string Name)
        {
            return GetAnimatableProperty<T>(Name);
        }

        #endregion
    }
}
