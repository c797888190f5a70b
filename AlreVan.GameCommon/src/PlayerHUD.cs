using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon {
	/// <summary>
	/// PlayerHUD is a ScreenLayer that displays information to the player.
	/// </summary>
	/// <typeparam name="TPlayerData"></typeparam>
	public abstract class PlayerHUD<TPlayerData> : ScreenLayer, IHud<TPlayerData>
		where TPlayerData : IPlayerData, new() {

		/// <summary>
		/// The current game sprite batch.
		/// </summary>
		public RelativeSpriteBatch SpriteBatch { get; private set; }

		/// <summary>
		/// The data for the player this HUD is being drawn to.
		/// </summary>
		public TPlayerData PlayerData { get; private set; }

		/// <summary>
		/// Builds a new HUD with a given player data.
		/// </summary>
		/// <param name="Screen">The screen this HUD belongs to.</param>
		/// <param name="PlayerData">The player data for the player this HUD is to be drawn to.</param>
		public PlayerHUD(IScreen Screen, TPlayerData PlayerData) : base(Screen) {
			this.PlayerData = PlayerData;
		}

		/// <summary>
		/// Loads any content needed for this playerhud during the loading screen.
		/// </summary>
		public override void LoadContent_DuringLoadingScreen() {
			base.LoadContent_DuringLoadingScreen();
			// Needs the game's graphics service to be registered before the loading screen runs.
			IGraphicsDeviceService graphicsService = Screen.Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
			SpriteBatch = new RelativeSpriteBatch(graphicsService.GraphicsDevice);
		}

		/// <summary>
		/// Handles the resize event.
		/// </summary>
		public override void Resize() {
			base.Resize();
			// Throws if Resize comes before LoadContent_DuringLoadingScreen, since SpriteBatch is
			// still null.
			SpriteBatch.Resize();
		}

		/// <summary>
		/// Shuts down the screen layer.
		/// </summary>
		public override void Shutdown() {
			base.Shutdown();
			// Shutdown may run without content having loaded, and nulling prevents a second
			// Dispose.
			if (SpriteBatch != null) {
				SpriteBatch.Dispose();
				SpriteBatch = null;
			}
		}
	}
}
