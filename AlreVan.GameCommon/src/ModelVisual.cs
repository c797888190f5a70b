/*
 * Draws an XNA Model as a Visual, choosing one of four shader techniques from the texture and
 * cell-shading flags and feeding per-frame parameters to every effect of every mesh. Changing the
 * model reallocates the bone transform buffer and reapplies the technique, changing either flag
 * reapplies the technique, and highlight changes are pushed at once. Each draw combines a mesh's
 * absolute bone transform with the inherited Transform. Bounds are rebuilt from the mesh spheres
 * whenever the model changes or, through Visual's handlers, whenever position or rotation changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon
{
    public class ModelVisual : Visual
    {
        private bool _useCellShading;
        public bool UseCellShading
        {
            get
            {
                return _useCellShading;
            }
            set
            {
                // Effects are touched only when the flag actually changes, so repeated assignments
                // of the same value do no work.
                if (_useCellShading != value)
                {
                    _useCellShading = value;

                    UpdateEffectTechnique();
                }
            }
        }

        private bool _texturesEnabled;
        public bool TexturesEnabled
        {
            get
            {
                return _texturesEnabled;
            }
            set
            {
                if (_texturesEnabled != value)
                {
                    _texturesEnabled = value;

                    UpdateEffectTechnique();
                }
            }
        }

        protected override void OnHighlightChanged()
        {
            base.OnHighlightChanged();

            // Writes the new flag into every effect straight away instead of waiting for Draw,
            // which also sets it each frame.
            UpdateEffectParameter("IsHighlighted", IsHighlighted);
        }

        public bool UseFlatShading { get; set; }

        public float SpecularPower { get; set; }
        public float SpecularIntensity { get; set; }

        private Model model;
        public Model Model
        {
            get
            {
                return model;
            }
            set
            {
                if (model != value)
                {
                    model = value;

                    if (model != null)
                    {
                        // Sized to the new model's bone count because CopyAbsoluteBoneTransformsTo
                        // fills one matrix per bone. A null model keeps the old array, which is
                        // only read while a model is set.
                        transforms = new Matrix[model.Bones.Count];

                        UpdateEffectTechnique();
                    }
                    
                    // Runs for null too, so removing the model shrinks the bounds to a zero-radius
                    // sphere at Position.
                    UpdateBoundingGeometry();
                }
            }
        }

        public ModelVisual()
        {
            // The field is already null, so this assignment changes nothing and triggers no
            // update; the explicit UpdateBoundingGeometry call at the end covers that.
            Model = null;
            // Flips the false default to true, which calls UpdateEffectTechnique, but with no
            // model that call does nothing; the technique is applied when a model is assigned.
            TexturesEnabled = true;
            UseFlatShading = false;
            UseCellShading = false;
            SpecularPower = 20f;
            SpecularIntensity = 0f;
            UpdateBoundingGeometry();
        }

        private void UpdateEffectTechnique()
        {
            if (Model != null)
            {
                // Maps the two flags to a technique. For example, textures on with cell shading
                // off gives TexturedObject, and textures off with cell shading on gives
                // CellShadedColoredObject.
                String technique = texturedObject;
                if (this.TexturesEnabled )
                {
                   if (this.UseCellShading)
                       technique = cellShadedTexturedObject;
                   else
                       technique = texturedObject;
                }
                else
                {
                    if ( this.UseCellShading)
                        technique = cellShadedColoredObject;
                    else
                        technique = coloredObject;
                }
                
                foreach(ModelMesh mesh in Model.Meshes)
                    foreach (Effect effect in mesh.Effects)
                        effect.CurrentTechnique = effect.Techniques[technique];
            }
        }

        private void UpdateEffectParameter(string Name, bool Value)
        {
            if (Model != null)
            {
                foreach (ModelMesh mesh in Model.Meshes)
                    foreach (Effect effect in mesh.Effects)
                        effect.Parameters[Name].SetValue(Value);
            }
        }

        private void UpdateEffectParameter(string Name, Matrix Value)
        {
            if (Model != null)
            {
                foreach (ModelMesh mesh in Model.Meshes)
                    foreach (Effect effect in mesh.Effects)
                        effect.Parameters[Name].SetValue(Value);
            }
        }

        private void UpdateEffectParameter(string Name, float Value)
        {
            if (Model != null)
            {
                foreach (ModelMesh mesh in Model.Meshes)
                    foreach (Effect effect in mesh.Effects)
                        effect.Parameters[Name].SetValue(Value);
            }
        }

        private void UpdateEffectParameter(string Name, Vector3 Value)
        {
            if (Model != null)
            {
                foreach (ModelMesh mesh in Model.Meshes)
                    foreach (Effect effect in mesh.Effects)
                        effect.Parameters[Name].SetValue(Value);
            }
        }

        /// <summary>
        /// Technique names looked up in every effect of the model by UpdateEffectTechnique, so they
        /// must match the techniques those effects define.
        /// </summary>
        private static String texturedObject = "TexturedObject";
        private static String coloredObject = "ColoredObject";
        private static String cellShadedTexturedObject = "CellShadedTexturedObject";
        private static String cellShadedColoredObject = "CellShadedColoredObject";
        /// <summary>
        /// A reused buffer of absolute bone transforms, filled by both Draw and
        /// UpdateBoundingGeometry, so no array is allocated per frame.
        /// </summary>
        private Matrix[] transforms;
        private Matrix worldMatrix = Matrix.Identity;

        public override void Draw(GameTime GameTime, Camera Camera)
        {
            // Nothing is drawn, not even the debug bounds, without a model or when opacity is zero
            // or negative.
            if (Model != null && Opacity > 0 )
            {
                Model.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (ModelMesh mesh in Model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        // The bone transform is applied first, then this visual's rotation and
                        // translation. In XNA's row-vector order, mesh vertices are placed in
                        // model space by their bone and then moved to Position.
                        Matrix boneTransform = transforms[mesh.ParentBone.Index];
                        Matrix thisTransform = this.Transform;
                        Matrix.Multiply(ref boneTransform, ref thisTransform, out worldMatrix);
                        
                        MotiveUtil.GetEffectParameter(effect, "World").SetValue(worldMatrix);

                        MotiveUtil.GetEffectParameter(effect, "View").SetValue(Camera.View);
                        MotiveUtil.GetEffectParameter(effect, "ViewI").SetValue(Camera.ViewI);
                        MotiveUtil.GetEffectParameter(effect, "Projection").SetValue(Camera.Projection);

                        MotiveUtil.GetEffectParameter(effect, "Saturation").SetValue(Saturation);
                        MotiveUtil.GetEffectParameter(effect, "Opacity").SetValue(Opacity);
                        MotiveUtil.GetEffectParameter(effect, "Color").SetValue(Color);
                        MotiveUtil.GetEffectParameter(effect, "UseFlatShading").SetValue(UseFlatShading);
                        MotiveUtil.GetEffectParameter(effect, "IsHighlighted").SetValue(IsHighlighted);

                        MotiveUtil.GetEffectParameter(effect, "SpecularPower").SetValue(SpecularPower);
                        MotiveUtil.GetEffectParameter(effect, "SpecularIntensity").SetValue(SpecularIntensity);
                    }

                    // Draws once per mesh, after every effect of that mesh has its parameters.
                    mesh.Draw();
                }

                DebugRenderer.RenderBounds(BoundingSphere, Camera, Microsoft.Xna.Framework.Color.LightGray);
            }
        }

        protected override void UpdateBoundingGeometry()
        {
            // The empty sphere at the origin stands only for a model with no meshes; the first
            // mesh's sphere replaces it, so the origin is not merged in.
            BoundingSphere = new BoundingSphere(Vector3.Zero, 0);

            if (Model != null)
            {
                Model.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (var mesh in Model.Meshes)
                {
                    // Each mesh's sphere is relative to its parent bone, so it is moved into model
                    // space by that bone's absolute transform before merging.
                    BoundingSphere meshBounds = mesh.BoundingSphere.Transform(transforms[mesh.ParentBone.Index]);
                    
                    BoundingBox.CreateFromSphere(meshBounds);

                    BoundingSphere = (mesh == Model.Meshes[0]) ? meshBounds : BoundingSphere.CreateMerged(BoundingSphere, meshBounds);
                }
            }

            // Moves the model-space sphere into world space. Visual's position and rotation
            // handlers call UpdateTransform before this, so the bounds follow the latest
            // Transform.
            BoundingSphere = BoundingSphere.Transform(this.Transform);
        }
    }
}
