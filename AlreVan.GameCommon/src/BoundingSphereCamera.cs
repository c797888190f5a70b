/*
 * Frames an IHasBoundingSphere target by animating the camera's distance and focal point, and lets
 * the caller orbit it with yaw and pitch. When the target or its sphere changes, the
 * bounding-sphere handler starts two half-second animations that the animation manager drives
 * through GetAnimatableProperty by property name. Any change to distance, focal point, pitch or
 * the world transform only calls Invalidate, and the next Update rebuilds rotation, position,
 * planes and view size in UpdateCameraSettings. _pitch and _yaw exist only after Reset, so Reset
 * must run before Update, PitchBy or YawBy use them.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Summary description for BoundingSphereCamera.
    /// By default, it just points down the Z axis looking at 0,0,0 unless it's linked to an object that has an actual bounding sphere
    /// </summary>
    public class BoundingSphereCamera : Camera
    {
        private const float MIN_ANGLE = 0.0f;
        /// <summary>
        /// Pitch is held between -MAX_ANGLE and MIN_ANGLE (0); MAX_ANGLE is a little under π/2.
        /// </summary>
        private const float MAX_ANGLE = 1.5700114f;
        public IHasBoundingSphere BoundingSphereTarget 
        {
            get { return _boundingSphereTarget; }
            set
            {
                // Unsubscribing from the old target first keeps its later sphere changes from
                // moving this camera.
                if (_boundingSphereTarget != null)
                {
                    _boundingSphereTarget.BoundingSphereChanged -= _hasBoundingSphere_BoundingSphereChanged;
                }
                _boundingSphereTarget = value;
                if (_boundingSphereTarget != null)
                {
                    _boundingSphereTarget.BoundingSphereChanged += _hasBoundingSphere_BoundingSphereChanged;
                }
                Invalidate();
                // The new target is framed at once, not only when its sphere next changes.
                _hasBoundingSphere_BoundingSphereChanged(this, EventArgs.Empty);
            }
        }


        private IHasBoundingSphere _boundingSphereTarget;
        private float Distance
        {

            get {
                return _distance.Value;
            }
            set {
                _distance.Value = value;
              
            }
        }
        /// <summary>
        /// Starting at 1 only until the constructor sets the distance that frames MinRadius.
        /// </summary>
        private AnimatableProperty<Single> _distance = new AnimatableProperty<float>(1.0f);
        private Vector3 FocalPoint
        {
            get {
                return _focalPoint.Value;
            }
            set {
                _focalPoint.Value = value;
            }
        }
        private AnimatableProperty<Vector3> _focalPoint = new AnimatableProperty<Vector3>(Vector3.Zero);
        /// <summary>
        /// Lower bound on the framed radius, so a tiny or missing sphere still gets a sensible
        /// distance; setting it invalidates, but the framing only changes on the next sphere
        /// change.
        /// </summary>
        private float _minRadius = 1.76f;
        public float MinRadius
        {
            get
            {
                return _minRadius;
            }
            set
            {
                _minRadius = value;
                Invalidate();
            }
        }

        private AnimatableProperty<float> _pitch;
        private AnimatableProperty<float> _yaw;

        public BoundingSphereCamera()
        {
            // The target field is still null here, so this always uses MinRadius.
            float radiusToUse = _boundingSphereTarget != null ? Math.Max(MinRadius, _boundingSphereTarget.BoundingSphere.Radius) : MinRadius;
           
            // Distance at which a sphere of this radius fills half the view angle; with ViewAngle
            // π/2 (tan 45° = 1) and radius 1.76 it gives 1.76.
            Distance = radiusToUse / (float)(Math.Tan(ViewAngle / 2));

            // Subscribed after the first Distance assignment, so that assignment does not
            // invalidate the camera.
            _distance.ValueChanged += _distance_ValueChanged;
            _focalPoint.ValueChanged += _focalPoint_ValueChanged;
        }

        private void _focalPoint_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void _distance_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void _pitch_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        void _hasBoundingSphere_BoundingSphereChanged(object sender, EventArgs e)
        {
           
            float radiusToUse = _boundingSphereTarget != null ? Math.Max(MinRadius, _boundingSphereTarget.BoundingSphere.Radius) : MinRadius;

            // Same fit as the constructor: the larger of MinRadius and the target radius over
            // tan(ViewAngle / 2).
            float desiredDistance = radiusToUse / (float)(Math.Tan(ViewAngle / 2));

            {
                var animation = Factory<SingleFromToByAnimation>.Create();
                animation.To = desiredDistance;
                // The name must match a case in GetAnimatableProperty, which is how the manager
                // finds _distance.
                animation.TargetProperty = "Distance";
                animation.Duration = TimeSpan.FromSeconds(0.5);

                GameBase.AnimationManager.StartAnimation(animation, this);
            }

            // With no target the camera drifts back to the origin at MinRadius framing.
            Vector3 focalPointCenter = _boundingSphereTarget != null ? _boundingSphereTarget.BoundingSphere.Center : Vector3.Zero;

            {
                var animation = Factory<Vector3FromToByAnimation>.Create();
                animation.To = focalPointCenter;
                animation.TargetProperty = "FocalPoint";
                animation.Duration = TimeSpan.FromSeconds(0.5);

                GameBase.AnimationManager.StartAnimation(animation, this);
            }
        }

        void UpdateCameraSettings()
        {
            // Yaw turns about -Y, then pitch is applied about X in the yawed frame.
            Rotation = Quaternion.CreateFromAxisAngle(-Vector3.UnitY, _yaw.Value);
            // Clamped as the Pitch setter clamps, since an animation sets the value directly.
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.Clamp(_pitch.Value, -MAX_ANGLE, MIN_ANGLE));

            float distance = Distance;
            // Half the visible height at the focal distance; when Distance came from the framing
            // formula this equals the framed radius.
            float height = distance * (float)Math.Tan(ViewAngle / 2);

            Vector3 focalPoint = FocalPoint;
            // Near and far sit two half-heights either side of the focal distance, giving a slab
            // four half-heights deep around the focal point.
            NearPlane = distance - height * 2;
            FarPlane = distance + height * 2;

            // Rotating (0,0,-distance) and negating puts the camera distance units from the focal
            // point; with no rotation it sits at focalPoint + (0,0,distance).
            Position = -Vector3.Transform(new Vector3(0, 0, -distance), Rotation) + focalPoint;

            // The view box matches the visible extent at the focal distance, widened by the aspect
            // ratio.
            Width = height * 2 * AspectRatio;
            Height = height * 2;
        }

        protected override void OnWorldTransformUpdated()
        {
            base.OnWorldTransformUpdated();

            Invalidate();
        }

        public override void  Update(GameTime GameTime)
        {
            // Settings are rebuilt at most once per Update, however many changes invalidated them.
            if (IsInvalidated)
            {
                UpdateCameraSettings();
            }

            base.Update(GameTime);
        }

        public override void Reset()
        {
            // Each Reset replaces both properties with fresh zero values; only pitch is watched,
            // since yaw changes go through the Yaw setter, which recomputes directly.
            _pitch = new AnimatableProperty<Single>(0);
            // A Pitch animation changes the value directly, so the camera is invalidated here.
            _pitch.ValueChanged += _pitch_ValueChanged;
            _yaw = new AnimatableProperty<Single>(0);
          
            base.Reset();
        }

        private Single Pitch
        {
            get
            {
                return _pitch.Value;
            }
            set
            {
                float delta = value - _pitch.Value;

                float pitch = value;

                // Limit our viewing to above the table ;)
                if (pitch > MIN_ANGLE)
                {
                    delta -= pitch - MIN_ANGLE;
                    pitch = MIN_ANGLE;
                }

                if (pitch < -MAX_ANGLE)
                {
                    delta -= pitch + MAX_ANGLE;
                    pitch = -MAX_ANGLE;
                }

                _pitch.Value = pitch;

                // Recomputed at once, so the new pitch is visible without waiting for Update.
                UpdateCameraSettings();
            }
        }

        public override void PitchBy(float Angle)
        {
            Pitch += Angle;
        }
        private Single Yaw
        {
            get
            {

                return _yaw.Value;
            }
            set
            {
               _yaw.Value = value;
              
                UpdateCameraSettings();
            }
        }

        public override void YawBy(float Angle)
        {
            Yaw += Angle;
        }

        protected override IAnimatableProperty<T> GetAnimatableProperty<T>(string PropertyName)
        {
            IAnimatableProperty<T> property = null;

            switch (PropertyName)
            {
                case "Distance":
                    // The as cast yields null when T does not match the property's type, e.g.
                    // asking for "Distance" as Vector3.
                    property = _distance as IAnimatableProperty<T>;
                    break;
                case "FocalPoint":
                    property = _focalPoint as IAnimatableProperty<T>;
                    break;
                case "Pitch":
                    property = _pitch as IAnimatableProperty<T>;
                    break;
                default:
                    // Names not handled here, Yaw included, fall through to the base camera.
                    property = base.GetAnimatableProperty<T>(PropertyName);
                    break;
            }

            return property;
        }
    }
}
