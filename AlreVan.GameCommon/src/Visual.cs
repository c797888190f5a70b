/*
 * Base for drawable objects. It keeps opacity, position, rotation and saturation in animatable
 * properties and rebuilds the world Transform and the subclass's bounding geometry whenever
 * position or rotation changes. Position changes also raise PositionChanged. Animations reach the
 * four properties by name through IAnimatableObject.GetAnimatableProperty, and subclasses supply
 * Draw and UpdateBoundingGeometry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon
{
    public abstract class Visual : IAnimatableObject
    {
        #region Events

        public event EventHandler<EventArgs> PositionChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Holds rotation followed by translation, and only UpdateTransform writes it.
        /// </summary>
        private Matrix _transform = Matrix.Identity;

        #endregion

        #region Methods

        protected abstract void UpdateBoundingGeometry();

        public abstract void Draw(GameTime GameTime, Camera Camera);

        #endregion

        #region Properties

        public DepthStencilState DepthStencilState
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public Matrix Transform 
        {
            get
            {
                return _transform;
            }
        }

        private AnimatableProperty<float> opacity;
        public float Opacity 
        {
            get
            {
                return opacity.Value;
            }
            set
            {
                opacity.Value = value;
            }
        }
        
        /// <summary>
        /// A plain property, not animatable, so animations cannot reach it by name; it defaults to
        /// all ones.
        /// </summary>
        public Vector3 Color { get; set; }

        private AnimatableProperty<Vector3> position;
        public Vector3 Position 
        {
            get
            {
                return position.Value;
            }
            set
            {
                position.Value = value;
            }
        }

        private AnimatableProperty<Quaternion> rotation;
        public Quaternion Rotation 
        {
            get
            {
                return rotation.Value;
            }
            set
            {
                rotation.Value = value;
            }
        }

        private AnimatableProperty<float> saturation;
        public float Saturation 
        {
            get
            {
                return saturation.Value;
            }
            set
            {
                saturation.Value = value;
            }
        }

        public BoundingSphere BoundingSphere { get; protected set; }

        private bool _isHighlighted;
        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                // OnHighlightChanged runs only on a real change, so ModelVisual does not push an
                // unchanged value to its effects.
                if (_isHighlighted != value)
                {
                    _isHighlighted = value;

                    OnHighlightChanged();
                }

                
            }
        }

        protected virtual void OnHighlightChanged() { }
        #endregion

        #region Ctors

        public Visual()
        {
            DepthStencilState = new DepthStencilState() { DepthBufferEnable = true };
            
            // Opacity and saturation start at 1, position at the origin and rotation at identity,
            // which matches the identity Transform.
            opacity = new AnimatableProperty<float>(1f);
            position = new AnimatableProperty<Vector3>(Vector3.Zero);
            rotation = new AnimatableProperty<Quaternion>(Quaternion.Identity);
            saturation = new AnimatableProperty<float>(1f);

            Enabled = true;

            BoundingSphere = new BoundingSphere(Vector3.Zero, 0);

            Color = Vector3.One;

            // Subscribed after the initial values are set, so no handler runs during construction,
            // including the abstract UpdateBoundingGeometry before the derived constructor has
            // run. Opacity and saturation changes trigger nothing here.
            position.ValueChanged += new EventHandler<EventArgs>(position_ValueChanged);
            rotation.ValueChanged += new EventHandler<EventArgs>(rotation_ValueChanged);
        }

        void rotation_ValueChanged(object sender, EventArgs e)
        {
            UpdateTransform();

            UpdateBoundingGeometry();
        }

        void position_ValueChanged(object sender, EventArgs e)
        {
            UpdateTransform();

            UpdateBoundingGeometry();

            // Raised after the transform and bounds are updated, so listeners see the new bounds.
            if (PositionChanged != null)
                PositionChanged(this, EventArgs.Empty);
        }

        private Matrix rotationMat = Matrix.Identity;
        private Matrix posMat = Matrix.Identity;
        private void UpdateTransform()
        {
                Quaternion rotVal = rotation.Value;
                Matrix.CreateFromQuaternion(ref rotVal, out rotationMat);
                Vector3 posVal = position.Value;
                Matrix.CreateTranslation(ref posVal, out posMat);
                // Rotation times translation: in XNA's row-vector order a point is rotated about
                // the local origin and then moved to Position. For example, a 90° turn about Y
                // with position (10,0,0) sends local (1,0,0) to about (10,0,-1).
                Matrix.Multiply(ref rotationMat, ref posMat, out _transform);
        }

        #endregion

        #region Animation Methods

        IAnimatableProperty<T> IAnimatableObject.GetAnimatableProperty<T>(string Name)
        {
            IAnimatableProperty<T> prop = null;
            // Returns null for an unknown name, or when T does not match the property's value
            // type, as when asking for Opacity as Vector3.
            switch (Name)
            {
                case "Opacity": prop = opacity as IAnimatableProperty<T>; break;
                case "Position": prop = position as IAnimatableProperty<T>; break;
                case "Rotation": prop = rotation as IAnimatableProperty<T>; break;
                case "Saturation": prop = saturation as IAnimatableProperty<T>; break;
            }

            return prop;
        }

        #endregion
    }
}
