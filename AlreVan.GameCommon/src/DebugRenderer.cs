using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Static debug drawing helpers. They draw only when Enabled is true, and their graphics
    /// resources are created on first use.
    /// </summary>
    public class DebugRenderer
    {
        // Vertex buffer for graphics device.
        static VertexBuffer vertBuffer;
        // Vertex declaration for the VertexPositionColor vertex buffer.
        static VertexDeclaration vertDecl;
        // Effect for rendering the sphere.
        static BasicEffect effect;
        // Resolution affects how many points make up the sphere.
        static int sphereResolution;

        // Title safe area image!
        static SpriteBatch titleSafeBatch;
        static Texture2D titleSafeTexture;
        static int width;
        static int height;
        static int dx;
        static int dy;
        static Color notActionSafeColor = new Color(255, 0, 0, 25);
        static Color notTitleSafeColor = new Color(255, 255, 0, 25);

        static Matrix rotationMat = Matrix.Identity;
        static Matrix scaleMat = Matrix.Identity;
        static Matrix posMat = Matrix.Identity;
        static Matrix rotScaleMat = Matrix.Identity;
        static Matrix worldMat = Matrix.Identity;

        public static bool Enabled { get; set; }

        static DebugRenderer()
        {
            Enabled = false;
        }

        /// <summary>
        /// Builds a unit circle in the XY plane as sphereResolution segments, with a final point
        /// repeating the first.
        /// </summary>
        public static void InitializeBoundsGraphics(int SphereResolution)
        {
            sphereResolution = SphereResolution;
            vertDecl = VertexPositionColor.VertexDeclaration;
            effect = new BasicEffect(GameBase.GraphicsDevice);
            effect.LightingEnabled = false;
            // Vertex colour is off, so the circle is drawn in the effect's DiffuseColor instead of
            // the white vertex colour.
            effect.VertexColorEnabled = false;

            // Initialize as many points as possible for a circle of unit radius,
            // plus 1 point to connect the circle.
            VertexPositionColor[] verts = new VertexPositionColor[sphereResolution + 1];
            int iCurVert = 0;

            // How much will we rotate to acquire all vertex points?
            // Resulting points are coplanar.
            float vertexChangeInRotationRadians = MathHelper.TwoPi / (float)sphereResolution;
            
            // Create the coplanar vertex points!
            // ==============================
            // Counted by vertex, since summing the float step can give one vertex too many or
            // too few.
            for (float circleRadians = 0; iCurVert <= sphereResolution; /* increment inside */ )
            {
                verts[iCurVert++] = new VertexPositionColor(new Vector3((float)Math.Cos(circleRadians),
                    (float)Math.Sin(circleRadians), 0), Color.White);

                // increment to the next rotational value to build the overall circle shape.
                circleRadians = iCurVert * vertexChangeInRotationRadians;
            }

            vertBuffer = new VertexBuffer(GameBase.GraphicsDevice, vertDecl, verts.Length,
                BufferUsage.None);
            vertBuffer.SetData<VertexPositionColor>(verts);
        }

        public static void RenderBounds(BoundingSphere Sphere, Camera Camera, Color Color)
        {
            if (Enabled)
            {
                // initialize the circle graphics if they haven't been already.
                if (vertBuffer == null)
                {
                    // The circle is built lazily at 150 segments if InitializeBoundsGraphics was
                    // never called.
                    InitializeBoundsGraphics(150);
                }

                /* Draw the circle representing the collision bounds.
                 *   0. Scale sphere.
                 *   1. Move to the sphere's center.
                 *   2. Change the color.
                 *   3. Look at the camera.
                 *   4. Draw the collision bounds sphere.
                 */

                // 3. Look at the camera
                Quaternion quatRotation = Camera.Rotation;
                Matrix.CreateFromQuaternion(ref quatRotation, out rotationMat);
                
                // 0. Scale the sphere based on the collision bounds value.
                Matrix.CreateScale(Sphere.Radius, out scaleMat);
                
                // 1. Move to the sphere's center.
                Vector3 position = Sphere.Center;
                Matrix.CreateTranslation(ref position, out posMat);

                // Order matters: rotate, then scale, then translate. Because the scale is uniform,
                // rotate and scale commute, and the translation comes last so it is not scaled.
                Matrix.Multiply(ref rotationMat, ref scaleMat, out rotScaleMat);
                Matrix.Multiply(ref rotScaleMat, ref posMat, out worldMat);
                effect.World = worldMat;
                
                effect.View = Camera.View;
                effect.Projection = Camera.Projection;
                
                // 2. Change the color.
                effect.DiffuseColor = Color.ToVector3();
                
                GameBase.GraphicsDevice.SetVertexBuffer(vertBuffer);
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // 4. Actually draw the Primitive shape!
                    GameBase.GraphicsDevice.DrawPrimitives(PrimitiveType.LineStrip, 0,
                        sphereResolution);
                }
            }
        }

        /// <summary>
        /// Caches the viewport size once. If the viewport is later resized, the overlay keeps the
        /// old size.
        /// </summary>
        public static void InitializeTitleSafeGraphics()
        {
            titleSafeBatch = new SpriteBatch(GameBase.GraphicsDevice);
            titleSafeTexture = new Texture2D(GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            Color[] color = new Color[1];
            color[0] = Color.White;
            titleSafeTexture.SetData(color);
            Viewport viewport = GameBase.GraphicsDevice.Viewport;
            width = viewport.Width;
            height = GameBase.GraphicsDevice.Viewport.Height;
            // Margins are 5 percent of each dimension. Example: 1280x720 gives dx 64 and dy 36.
            dx = (int)(width * 0.05);
            dy = (int)(height * 0.05);
        }

        public static void RenderTitleSafe()
        {
            if (Enabled)
            {
                if (titleSafeBatch == null)
                {
                    InitializeTitleSafeGraphics();
                }

                titleSafeBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                // The outer 5 percent frame, tinted red, marks the area outside action-safe.
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(0, 0, width, dy), notActionSafeColor);
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(0, height - dy, width, dy), notActionSafeColor);
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(0, dy, dx, height - 2 * dy), notActionSafeColor);
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(width - dx, dy, dx, height - 2 * dy), notActionSafeColor);
                // The next 5 percent ring inward, tinted yellow, is action-safe but not
                // title-safe.
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(dx, dy, width - 2 * dx, dy), notTitleSafeColor);
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(dx, height - 2 * dy, width - 2 * dx, dy), notTitleSafeColor);
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(dx, 2 * dy, dx, height - 4 * dy), notTitleSafeColor);
                titleSafeBatch.Draw(titleSafeTexture, new Rectangle(width - 2 * dx, 2 * dy, dx, height - 4 * dy), notTitleSafeColor);
                titleSafeBatch.End();
                
            }
        }
    }
}
