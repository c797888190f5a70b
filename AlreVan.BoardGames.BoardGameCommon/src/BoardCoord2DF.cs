/*
 * A mutable floating-point board coordinate whose text form is cached, and cleared whenever X or Y
 * is set.
 */
namespace AlreVan.BoardGames.BoardGameCommon
{
	public class BoardCoord2DF : IBoardCoord2D<float>, IBoardCoordF
	{

		#region IBoardCoord<float> Members

		private float x;
		private float y;
		private string toString;
	
		public float X
		{
			get { return x; }
			set { x = value; InvalidateStringRepresentation(); }
		}

		public float Y
		{
			get { return y; }
			set { y = value; InvalidateStringRepresentation(); }
		}

		#endregion

		public BoardCoord2DF(float X, float Y)
		{
			x = X;
			y = Y;
			toString = null;
			InvalidateStringRepresentation();
		}

		public override string ToString()
		{
			// Builds the string only when none is cached; e.g. X=1, Y=2 gives BoardCoord2D(1, 2).
			if (toString == null) {
				toString = "BoardCoord2D(" + x + ", " + y + ")";
			}
			return toString;
		}
		
		private void InvalidateStringRepresentation()
		{
			toString = null;
		}

	}
}
