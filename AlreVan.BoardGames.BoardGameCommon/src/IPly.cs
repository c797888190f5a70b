using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Called when a ply has finished playing.
	/// </summary>
	public delegate void PlyFinishedCallback();

	/// <summary>
	/// Plies store movements that the AI wants to make so that it can consider
	/// whether to be in that position without affecting the board it's trying
	/// to think about.
	/// 
	/// e.g. return new CaptainMovePly( Me, new Boss(this).bBossCoord)
	/// </summary>
	public interface IPly
	{
		void PlaySound(IGameController gameController);

		/// <summary>
		/// Serialises the ply so it can be sent over a network session.
		/// </summary>
		void Write(Microsoft.Xna.Framework.Net.PacketWriter packetWriter);

		void Dispose();
		
		/// <summary>
		/// The score most recently given to the ply during search.
		/// </summary>
		double MostRecentScore { get; set; }
	}
}
