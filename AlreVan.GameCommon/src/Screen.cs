/*
 * Base screen: a drawable game component holding an ordered list of layers, an optional background
 * layer and a background music cue. Each frame, Update runs IdleUpdate, then every layer whether
 * visible or not, then the trial buy-now check. Draw sorts the layers by DrawOrder and draws only
 * the visible ones. A layer added after LoadContent_DuringLoadingScreen loads its content at once.
 * Music follows visibility: hiding the screen pauses the cue, and showing it restarts the cue
 * unless it is already playing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon
{
	public class Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
		: DrawableGameComponent, IScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
		where TGameData : IGameData<TGameSettings, TPlayerData>, new()
		where TGameSettings : IGameSettings, new()
		where TPlayerData : IPlayerData, new()
		where TBackgroundLayer : IBackgroundLayer
	{

		private Comparison<IScreenLayer> comparison;
		private Cue cue;
		private string backgroundMusicCueName;
		protected List<IScreenLayer> layers = new List<IScreenLayer>();
		private bool contentLoaded;
		private IBackgroundLayer backgroundLayer;
		private BuyNowScreenLayer _buyNowScreenLayer;

		private bool _enableBuyNow;
		public int Width { get { return this.Game.DisplayWidth; } }
		public int Height { get { return this.Game.DisplayHeight; } }
		private bool IsMusicPlaying { get { return this.cue != null && this.cue.IsPlaying && !this.cue.IsPaused; } }

		public IBackgroundLayer GetBackgroundLayer()
		{
			return this.backgroundLayer;
		}

		#region IScreen<TGameData,TGameSettings,TPlayerData> implementation

		IGame IScreen.Game { get { return this.Game; } }
		public new Game<TGameData, TGameSettings, TPlayerData> Game { get { return (Game<TGameData, TGameSettings, TPlayerData>)base.Game; } }
		public Camera PrimaryCamera
		{
			get
			{
				// Returns the camera of the first layer in list order that has one, or null. Draw
				// sorts the list in place, so after a draw this is the lowest-DrawOrder layer with
				// a camera.
				Camera primaryCamera = null;
				foreach ( IScreenLayer layer in this.layers )
				{
					if ( layer.Camera != null )
					{
						primaryCamera = layer.Camera;
						break;
					}
				}
				return primaryCamera;
			}
		}
		public bool EnableBuyNow
		{
			get { return this._enableBuyNow; }
			set
			{
				if ( value )
				{
					if ( this._buyNowScreenLayer == null )
					{
						this._buyNowScreenLayer = new BuyNowScreenLayer(this);
						this.AddLayer(this._buyNowScreenLayer);
					}
				} else if ( this._buyNowScreenLayer != null )
				{
					// Disabling only hides the existing buy-now layer, which stays in the list;
					// the X-button check in Update stops because the flag is false.
					this._buyNowScreenLayer.IsVisible = false;
				}
				this._enableBuyNow = value;
			}
		}

		#endregion

		public Screen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage, string backgroundMusic)
			: base(game)
		{
			this.comparison = new Comparison<IScreenLayer>(CompareLayers);
			this.SetBackgroundImage(backgroundImage);
			this.backgroundMusicCueName = backgroundMusic;
			this.EnableBuyNow = false;
		}

		protected void AddLayer(IScreenLayer Layer)
		{
			this.layers.Add(Layer);
			// contentLoaded is set only once LoadContent_DuringLoadingScreen has finished, so
			// later layers load their content here.
			if ( this.contentLoaded )
			{
				Layer.LoadContent_DuringLoadingScreen();
			}
		}

		public bool RemoveLayer(IScreenLayer layerToRemove)
		{
			bool didRemove = this.layers.Contains(layerToRemove);
			if ( didRemove )
			{
				this.layers.Remove(layerToRemove);
			}
			return didRemove;
		}

		protected override void OnVisibleChanged(object sender, EventArgs args)
		{
			base.OnVisibleChanged(sender, args);
			if ( !this.Visible )
			{
				this.PauseMusic();
			} else if ( !this.IsMusicPlaying )
			{
				// Showing passes restart=true, so any old cue is disposed and the named cue plays
				// from the start.
				this.StartMusic(true);
			}
		}

		public void SetBackgroundImage(string backgroundImage)
		{
			if ( !string.IsNullOrEmpty(backgroundImage) )
			{
				// A new SimpleTextureBackgroundLayer is added only when the current background is
				// missing or of another type; otherwise the existing layer just gets the new path.
				// A null or empty path changes nothing.
				if ( this.backgroundLayer == null || !(this.backgroundLayer is SimpleTextureBackgroundLayer) )
				{
					SimpleTextureBackgroundLayer backgroundLayer = new SimpleTextureBackgroundLayer();
					backgroundLayer.Screen = this;
					backgroundLayer.SetImagePath(backgroundImage);
					this.backgroundLayer = backgroundLayer;
					this.AddLayer(this.backgroundLayer);
				} else
				{
					((SimpleTextureBackgroundLayer)this.backgroundLayer).SetImagePath(backgroundImage);
				}
			}
		}

		public void SetBackgroundLayer(IBackgroundLayer bgLayer)
		{
			// Removes the old background from the layer list first; passing null leaves the screen
			// with no background layer.
			this.RemoveLayer(this.backgroundLayer);
			this.backgroundLayer = bgLayer;
			if ( bgLayer != null )
			{
				this.AddLayer(this.backgroundLayer);
			}
		}

		public virtual void Resize()
		{
			foreach ( IScreenLayer layer in this.layers )
			{
				layer.Resize();
			}
		}

		public void ShutdownMusic()
		{
			// A paused cue is stopped too, or it would outlive the screen.
			if ( this.IsMusicPlaying || (this.cue != null && this.cue.IsPaused) )
			{
				Sound.Stop(this.cue);
			}
		}

		public void StartMusic(bool restart)
		{

			// Nothing starts while the game data says it is paused, even when restart is set.
			if ( this.Game.Data.IsPaused == true ) { return; }

			if ( restart && this.cue != null )
			{
				this.cue.Dispose();
				this.cue = null;
			}
			// Without restart, an existing paused cue is resumed. A null or disposed cue is
			// replaced by playing the cue named at construction, unless that name is null.
			if ( this.cue != null && !this.cue.IsDisposed )
			{
				if ( this.cue.IsPaused )
				{
					this.cue.Resume();
				}
			} else if ( this.backgroundMusicCueName != null )
			{
				this.cue = Sound.ForcePlayString_Dangerous(this.backgroundMusicCueName, true);
			}
		}

		public void PauseMusic()
		{
			if ( this.cue != null && !this.cue.IsDisposed && this.cue.IsPlaying )
			{
				this.cue.Pause();
			}
		}

		public void TakeOverPlayingCue(Cue cueToTakeOver)
		{
			// Adopts a cue started elsewhere so that Pause, Start and Shutdown act on it;
			// ClearBackgroundMusicCue drops the reference without stopping the cue.
			this.cue = cueToTakeOver;
		}

		public virtual void Shutdown()
		{
			this.ShutdownMusic();
			foreach ( IScreenLayer layer in this.layers )
			{
				layer.Shutdown();
			}
		}

		protected sealed override void LoadContent()
		{

			base.LoadContent();
		}

		public virtual void LoadContent_DuringLoadingScreen()
		{

			this.Game.Services.GetService(typeof(IGraphicsDeviceService));

			foreach ( IScreenLayer layer in this.layers )
			{
				layer.LoadContent_DuringLoadingScreen();
			}
			this.contentLoaded = true;
		}

		public string GetBackgroundMusicCueName()
		{
			return this.backgroundMusicCueName;
		}
		public Cue GetBackgroundMusicCue()
		{
			return this.cue;
		}
		public void ClearBackgroundMusicCue()
		{
			this.cue = null;
		}
		public virtual void IdleUpdate(GameTime gameTime)
		{
		}

		public override void Update(GameTime gameTime)
		{

			base.Update(gameTime);

			this.IdleUpdate(gameTime);
			foreach ( IScreenLayer layer in this.layers )
			{
				layer.Update(gameTime);
			}
			if ( this.EnableBuyNow && GuideUtil.IsTrialMode )
			{
				// Player one is always polled, and players two to four only while their gamepad is
				// connected. Any of them pressing X opens the purchase flow for that player.
				for ( int i = 0; i < 4; i++ )
				{
					if ( i == 0 || GamePad.GetState((PlayerIndex)i).IsConnected )
					{
						if ( InputHelper.GamePads[(PlayerIndex)i].WasPressed(Buttons.X) )
						{
							GuideUtil.UserWantsToBuy((PlayerIndex)i);
						}
					}
				}
			}
		}

		public static int CompareLayers(IScreenLayer x, IScreenLayer y)
		{
			return x.DrawOrder.CompareTo(y.DrawOrder);
		}


		public sealed override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			// Sorts by ascending DrawOrder, so lower values are drawn first and end up beneath
			// later layers.
			this.layers.StableSort(this.comparison);
			foreach ( IScreenLayer layer in this.layers )
			{
				if ( layer.IsVisible )
				{
					layer.Draw(gameTime);
				}
			}
		}

	}
}
