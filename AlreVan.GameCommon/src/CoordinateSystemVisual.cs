/*
 * Draws three axis lines in the visual's own space: X red, Y green and Z blue. Each line runs
 * LineLength along the positive axis and half of that along the negative axis. The vertex array is
 * rebuilt whenever LineLength changes, and the GPU buffer is then dropped and recreated lazily in
 * the next Draw from that array. One BasicEffect is shared by all instances and is created on the
 * first draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    public class CoordinateSystemVisual : Visual
    {
        /// <summary>
        /// The effect is static and shared, so each Draw sets its projection, view and world from
        /// this instance's camera and Transform before applying it.
        /// </summary>
        static BasicEffect lineEffect;
        private VertexBuffer vertexBuffer;
        private VertexPositionColor[] pointList;

        private float lineLength;
        public float LineLength
        {
            get
            {
                return lineLength;
            }

            set
            {
                // Example: a length of 2 gives an X line from (2, 0, 0) to (-1, 0, 0).
                lineLength = value;
                UpdateBuffer();
            }
        }

        public CoordinateSystemVisual()
        {
            lineLength = 1.0f;
            UpdateBuffer();
        }

        private void UpdateBuffer()
        {
            pointList = new VertexPositionColor[6];

            pointList[0] = new VertexPositionColor(new Vector3(LineLength, 0, 0), Microsoft.Xna.Framework.Color.Red);
            pointList[1] = new VertexPositionColor(new Vector3(-LineLength / 2, 0, 0), Microsoft.Xna.Framework.Color.Red);

            pointList[2] = new VertexPositionColor(new Vector3(0, LineLength, 0), Microsoft.Xna.Framework.Color.Green);
            pointList[3] = new VertexPositionColor(new Vector3(0, -LineLength / 2, 0), Microsoft.Xna.Framework.Color.Green);

            pointList[4] = new VertexPositionColor(new Vector3(0, 0, LineLength), Microsoft.Xna.Framework.Color.Blue);
            pointList[5] = new VertexPositionColor(new Vector3(0, 0, -LineLength / 2), Microsoft.Xna.Framework.Color.Blue);

            // The old buffer holds the old points. Disposing it and nulling the field makes the
            // next Draw upload the new array.
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }
        }

        public override void Draw(GameTime GameTime, Camera Camera)
        {
            if (lineEffect == null)
            {
                lineEffect = new BasicEffect(GameBase.GraphicsDevice);
                lineEffect.VertexColorEnabled = true;
            }

            lineEffect.Projection = Camera.Projection;
            lineEffect.View = Camera.View;
            lineEffect.World = Transform;
            // The pass is applied after the matrices are set, so the draw uses this instance's
            // transform.
            lineEffect.CurrentTechnique.Passes[0].Apply();

            if (vertexBuffer == null)
            {
                vertexBuffer = new VertexBuffer(GameBase.GraphicsDevice, typeof(VertexPositionColor), pointList.Length, BufferUsage.None);
                vertexBuffer.SetData<VertexPositionColor>(pointList);
            }

            GameBase.GraphicsDevice.SetVertexBuffer(vertexBuffer);
            // LineList pairs consecutive vertices, so 6 vertices give 3 lines.
            GameBase.GraphicsDevice.DrawPrimitives(PrimitiveType.LineList, 0, pointList.Length / 2);
        }

        protected override void UpdateBoundingGeometry()
        {
        }
    }
}
