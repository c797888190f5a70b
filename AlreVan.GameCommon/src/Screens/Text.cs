/*
 * A string to draw at a position in a color, with white used by the two-argument constructor. Its
 * fields are public, so callers can move or recolor it afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Screens
{
    public class Text
    {
        public Color Color;
        public Vector2 Pos;
        public string Str;

        public Text(Vector2 p, string s)
            : this(p, s, Color.White)
        {
        }

        public Text(Vector2 p, string s, Color c)
        {
            Pos = p;
            Str = s;
            Color = c;
        }
    }
}
