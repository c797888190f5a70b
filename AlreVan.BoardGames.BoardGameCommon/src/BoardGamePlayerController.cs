using AlreVan.GameCommon;
using Microsoft.Xna.Framework;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Links one player of a board game with the game controller. Subclasses say whether a human
	/// plays and react to turn changes.
	/// </summary>
	public abstract class BoardGamePlayerController<TPlayerData, TGameController> : IPlayerController<TPlayerData, TGameController>
		where TPlayerData : IBoardGamePlayerData, new()
		where TGameController : IGameController<TPlayerData>
	{
		public IPlayer<TPlayerData> Player { get; private set; }
		public TGameController GameController { get; private set; }

		IGameController<TPlayerData> IPlayerController<TPlayerData>.GameController { get { return GameController; } }

		public abstract bool IsHuman { get; }

		protected BoardGamePlayerController(IPlayer<TPlayerData> player, TGameController gameController)
		{
			Player = player;
			GameController = gameController;
		}

		public virtual void OnTurnStart()
		{
		}

		public virtual void OnTurnEnd()
		{
		}

		public virtual void Update(GameTime gameTime)
		{
		}
	}
}
