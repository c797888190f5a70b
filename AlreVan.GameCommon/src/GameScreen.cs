/*
 * Game-play screen that plays the game music cue, adds a pause overlay and a game-over layer, and
 * forwards each frame to the game's controller. The controller's PauseToggled event drives the
 * music: pausing pauses the cue and unpausing resumes it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace AlreVan.GameCommon
{
	public class GameScreen<TGameData, TGameSettings, TPlayerData> : Screen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>
		where TGameData : IGameData<TGameSettings, TPlayerData>, new()
		where TGameSettings : IGameSettings, new()
		where TPlayerData : IPlayerData, new()
	{

		public GameScreen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage)
			: base(game, backgroundImage, HiveSound.Music_Game.ToString())
		{

			// GetPauseOverlayScreenLayer is virtual and is called inside this constructor, so an
			// override runs before any subclass constructor body.
			this.AddLayer(this.GetPauseOverlayScreenLayer());
			this.AddLayer(new GameOverScreenLayer(this));

			this.Game.Controller.PauseToggled += new EventHandler<PauseToggledEventArgs>(GameScreen_PauseWasToggled);
		}

		public virtual IScreenLayer GetPauseOverlayScreenLayer()
		{
			return new PauseOverlayScreenLayer(this);
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void IdleUpdate(GameTime gameTime)
		{
			this.Game.Controller.IdleUpdate(gameTime);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if ( GuideUtil.IsVisible )
			{
				this.Game.Controller.PauseSilently();
			}
			// since the guide being visible might have paused us
			this.Game.Controller.Update(gameTime);
		}

		public void GameScreen_PauseWasToggled(object sender, PauseToggledEventArgs args)
		{
			if ( args.IsPausedNow )
			{
				// StartMusic returns early while Game.Data.IsPaused is true, so resuming relies on
				// that flag being false when the event fires.
				this.PauseMusic();
			} else
			{
				this.StartMusic(false);
			}
		}



	}
}
