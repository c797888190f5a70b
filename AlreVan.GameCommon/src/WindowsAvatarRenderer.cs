using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Renders an Avatar in 3D
    /// </summary>
    public class WindowsAvatarRenderer
    {
        /// <summary>
        /// View Matrix
        /// </summary>
        public Matrix View { get; set; }

        /// <summary>
        /// Projection Matrix
        /// </summary>
        public Matrix Projection { get; set; }

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="AvatarDescription"></param>
        public WindowsAvatarRenderer(WindowsAvatarDescription AvatarDescription)
        {
        }

        /// <summary>
        /// Draw the Avatar
        /// </summary>
        /// <param name="Bones"></param>
        /// <param name="Expression"></param>
        public void Draw(IList<Matrix> Bones, AvatarExpression Expression)
        {
        }
    }
}
