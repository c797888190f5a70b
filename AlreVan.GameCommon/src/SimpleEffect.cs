/*
 * Wraps a compiled effect and exposes its World, View and Projection matrices as properties that
 * read and write effect parameters by name, so the effect must declare parameters with those
 * names.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace AlreVan.GameCommon
{
	/// <summary> Colours polygons using interpolated vertex colors. </summary>
	public class SimpleEffect : Effect, IEffectMatrices
	{
		public Matrix Projection { get { return Parameters["Projection"].GetValueMatrix(); } set { Parameters["Projection"].SetValue(value); } }
		/// <summary>
		/// Setting View also stores its inverse in ViewI so the two parameters stay consistent;
		/// reading View does not touch ViewI.
		/// </summary>
		public Matrix View { get { return Parameters["View"].GetValueMatrix(); } set { Parameters["View"].SetValue(value); Parameters["ViewI"].SetValue(Matrix.Invert(value)); } }
		public Matrix World { get { return Parameters["World"].GetValueMatrix(); } set { Parameters["World"].SetValue(value); } }

		public SimpleEffect(Effect Clone) : base(Clone) { }
		public SimpleEffect(GraphicsDevice GraphicsDevice, byte[] EffectCode) : base(GraphicsDevice, EffectCode) { }
	}
}
