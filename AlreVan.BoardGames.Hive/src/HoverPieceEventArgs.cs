using System.Collections.Generic;
using AlreVan.GameCommon;
using AlreVan.BoardGames.BoardGameCommon;

namespace AlreVan.BoardGames.Hive
{
	/// <summary>
	/// Storage for the event args that get passed along when something tells the board to hover over a GamePiece.
	/// </summary>
	public class HoverPieceEventArgs : System.EventArgs
	{
		/// <summary>[Getter/Setter] Stack of pieces that should get hovered. This is most likely a stack of
		/// only one GamePiece, but games like Othello have hints showing where you'd place a single piece (which
		/// at that point has to be a stack).</summary>
		public IReadOnlyList<IGamePiece> StackToHover { get; set; }
		/// <summary>[Getter/Setter] Coords of the point in space that we're hovering over.</summary>
		public BoardCoord2D Coords { get; set; }
		/// <summary>[Getter/Setter] If set to true, the screen will perform the hover action instantly, rather
		/// than displaying some animation that's meant for showing users how/where to place the piece. This
		/// must be true for autoplayback during game ends or AI is activated or for things like playing a game over a
		/// network.  When this is set to false, it's assumed that a user is performing actions and needs an
		/// animation to show them what happened.</summary>
		public bool DoActionInstantly { get; set; }

		/// <summary>Constructor. Initializes member-variables to the given parameters.</summary>
		public HoverPieceEventArgs(IReadOnlyList<IGamePiece> stackToHover, BoardCoord2D spaceCoords)
		{
			this.StackToHover = stackToHover;
			this.Coords = spaceCoords;
			// Defaults to animated movement, which is meant for user-driven actions; playback, AI
			// or network play should use the three-argument overload and pass true.
			this.DoActionInstantly = false;
		}
		/// <summary>Constructor. Initializes member-variables to the given parameters.</summary>
		public HoverPieceEventArgs(IReadOnlyList<IGamePiece> stackToHover, BoardCoord2D spaceCoords, bool instantInsteadOfAnimated)
		{
			// The stack list is stored as given; a later change to the caller's list is also seen
			// through StackToHover.
			this.StackToHover = stackToHover;
			this.Coords = spaceCoords;
			this.DoActionInstantly = instantInsteadOfAnimated;
		}
	}
}
