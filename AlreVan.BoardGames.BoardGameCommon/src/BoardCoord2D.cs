using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework.Net;
using System.IO;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Interned integer board coordinate. Get returns one shared instance per (X, Y), so ordering
	/// by X and then Y, equality and the hash are all value-based.
	/// </summary>
	public class BoardCoord2D : IBoardCoord2D<int>, IBoardCoord, IComparable
	{
		
		private const int SOME_PRIME = 37;
		
		private int hashCode;
		private int x;
		private int y;
		private string toString;

		/// <summary>
		/// Building a map of all of the known BoardCoords so that every use is a reference use,
		/// not a copied object.
		/// </summary>
		private static Dictionary<int,Dictionary<int,BoardCoord2D>> coordLookup;

	    /// <summary>
	    /// Sentinel for "no coordinate", placed at the lowest Int16 value to stay clear of real
	    /// board positions.
	    /// </summary>
	    public static BoardCoord2D Empty = BoardCoord2D.Get(Int16.MinValue, Int16.MinValue);

		#region IBoardCoord<int> Members
		
		public int X
		{
			get { return x; }
		}

		public int Y
		{
			get { return y; }
		}

		#endregion

		//All private
		private BoardCoord2D(int X, int Y)
		{
			x = X;
			y = Y;
			toString = null;
			hashCode = CalculateHash(X, Y);
			InvalidateStringRepresentation();
		}

		/// <summary>
		/// 17 * 37 + X, then times 37 plus Y. For (1, 2), 629 + 1 = 630, then 630 * 37 + 2 = 23312.
		/// </summary>
		private static int CalculateHash(int X, int Y)
		{
			//Use equation B found at http://en.wikipedia.org/wiki/Java_hashCode%28%29 to compile a good hash.
			int result = 17;
			result = result * SOME_PRIME + X;
			result = result * SOME_PRIME + Y;
			return result;
		}
		
		private static void Put(BoardCoord2D Coord)
		{
			Dictionary<int,BoardCoord2D> YDict = null;
			if (!coordLookup.TryGetValue(Coord.X, out YDict)) {
				YDict = new Dictionary<int, BoardCoord2D>();
				coordLookup[Coord.X] = YDict;
			}
			YDict[Coord.Y] = Coord;
		}

		/// <summary>
		/// The table is filled lazily on the first call with the sentinel and every coordinate from
		/// -9 to 9 on both axes. Coordinates outside that range are added the first time they are
		/// requested.
		/// </summary>
		public static BoardCoord2D Get(int X, int Y)
		{
			if (coordLookup == null) {
				//Init all of the coordinates that we want
				coordLookup = new Dictionary<int,Dictionary<int,BoardCoord2D>>();
				//Some special coords:
				Put(new BoardCoord2D(Int16.MinValue, Int16.MinValue));//Used for entirely empty coordinates

				//Dictionaries are created as needed (this looks slightly wasteful, so keep this in mind - if there's lots
				//      of gaps in X it appears this could take up a lot of memory.
				for (int x = 0; x < 10; x++) {
					for (int y = 0; y < 10; y++) {
						Put(new BoardCoord2D(x, y));
						Put(new BoardCoord2D(-x, -y));
						Put(new BoardCoord2D(-x, y));
						Put(new BoardCoord2D(x, -y));
					}
				}
			}
			try {
				// A missing X or Y key throws KeyNotFoundException, and that exception is what
				// drives the insert below.
				return coordLookup[X][Y];
			}
			catch (KeyNotFoundException) {
				//Insert this new value into our table and send it back
				Put(new BoardCoord2D(X, Y));
				return coordLookup[X][Y];
			}
		}

		public override string ToString()
		{
			if (toString == null) {
				toString = "BoardCoord2D(" + x + ", " + y + ")";
			}
			return toString;
		}
		
		private void InvalidateStringRepresentation()
		{
			toString = null;
		}

		#region IComparable<BoardCoord2D> Members

		/// <summary>
		/// Throws if obj is not a BoardCoord2D.
		/// </summary>
		public int CompareTo(object obj)
		{
			BoardCoord2D otherCoord = (BoardCoord2D)obj;
			if (x < otherCoord.x) {
				return -1;
			} else {
				if (x == otherCoord.x) {
					if (y < otherCoord.y) {
						return -1;
					} else {
						if (y == otherCoord.y) {
							return 0;
						} else {
							return 1;
						}
					}
				} else {
					return 1;
				}
			}
		}

		public override bool Equals(object other)
		{
			return other != null && other is BoardCoord2D && CompareTo(other) == 0;
		}
		
		#endregion
		
		public static double Distance(BoardCoord2D coordOne, BoardCoord2D coordTwo)
		{
			int differenceY = Math.Abs(coordOne.Y - coordTwo.Y);
			int differenceX = Math.Abs(coordOne.X - coordTwo.X);
			
			//Using http://www.goodsciencefairprojects.com/distance-formula.html
			return Math.Sqrt(differenceY * differenceY + differenceX * differenceX);
		}
		
		public override int GetHashCode()
		{
			return hashCode;
		}
		
		public static bool operator ==(BoardCoord2D bc1, BoardCoord2D bc2)
		{
			// Null on both sides compares equal, while null against a coordinate does not.
			return ReferenceEquals(bc1, bc2) || (!ReferenceEquals(bc1, null) && bc1.Equals(bc2));
		}

		public static bool operator !=(BoardCoord2D bc1, BoardCoord2D bc2)
		{
			return !(bc1 == bc2);
		}

		#region Save / Load

		public void writeXml(XmlWriter writer)
		{
			writer.WriteStartElement("BoardCoord2D");
			writer.WriteStartElement("X");
			writer.WriteValue(x);
			writer.WriteEndElement();
			writer.WriteStartElement("Y");
			writer.WriteValue(y);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		public void WritePackets(PacketWriter packetWriter)
		{
			packetWriter.Write(this.X);
			packetWriter.Write(this.Y);
		}

		/// <summary>
		/// Reads X before Y, the same order WritePackets writes them. The result is interned
		/// through Get.
		/// </summary>
		public static BoardCoord2D ReadPackets(BinaryReader packetReader)
		{
			int X = packetReader.ReadInt32();
			int Y = packetReader.ReadInt32();
			return Get(X, Y);
		}

		/// <summary>
		/// Expects the reader to be positioned on a BoardCoord2D element. Missing X or Y values
		/// default to 0, and unknown child nodes are logged and skipped.
		/// </summary>
		public static BoardCoord2D loadXml(XmlReader reader)
		{
			int X = 0;
			int Y = 0;
			if (reader.Name == "BoardCoord2D") {
				reader.Read();
				//XmlNode should be at "X"
				while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == "BoardCoord2D")) {
					switch (reader.Name) {
						case "X":
							X =  reader.ReadElementContentAsInt();
							break;
						case "Y":
							Y = reader.ReadElementContentAsInt();
							break;
						default:
							Logger.log(LogLevel.Error, "While trying to load a BoardCoord2D's properties on a Hive board, could not understand node name: " + reader.Name);
							reader.Read();
							continue;
					}
				}
			} else {
				Logger.log(LogLevel.Error, "While trying to load a BoardCoord2D, could not understand node name: " + reader.Name);
			}
			return Get(X, Y);
		}

		#endregion
	}
}
