/*
 * Screen that holds the identifier of the screen meant to follow it; SplashIsDone writes that
 * identifier into the game data's NextScreenIdentifier.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon
{
	public class SplashScreen<TGameData,TGameSettings,TPlayerData> : Screen<TGameData, TGameSettings, TPlayerData, TimedTextureSplashScreenLayer<TGameData,TGameSettings,TPlayerData>> where TGameData : IGameData<TGameSettings, TPlayerData>, new() where TGameSettings : IGameSettings, new() where TPlayerData : IPlayerData, new()
	{
		ScreenIdentifier _nextScreenIdentifier;

		public SplashScreen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage, string backgroundMusic, ScreenIdentifier nextScreenIdentifier)
			: base(game, backgroundImage, backgroundMusic)
		{
			this._nextScreenIdentifier = nextScreenIdentifier;
		}
		/// <summary>
		/// Being protected, this can be called only from subclasses; it changes no state on this
		/// screen itself.
		/// </summary>
		protected void SplashIsDone()
		{
			this.Game.Data.NextScreenIdentifier = this._nextScreenIdentifier;
		}
	}
}
