/*
 * Abstract base for a heads-up display tied to one player's data. The constructor stores the game
 * and the data, LoadContent creates the RelativeSpriteBatch from the game's graphics device
 * service, and Shutdown disposes it again. Subclasses supply Initialize and Draw and may override
 * Update, which does nothing here. SpriteBatch is null until LoadContent has run and again after
 * Shutdown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Generic Hud Class
    /// Extend this class to use YourPlayerData type
    /// </summary>
    public abstract class Hud<TPlayerData> : IHud
        where TPlayerData : IPlayerData, new()
    {
        #region Fields
        private string backgroundImage;
        private Texture2D backgroundTexture;

        private RelativeSpriteBatch batch = null;
        private Game Game;

        // Let's your Game set properties
        public bool Enabled
        {
            get;
            set;
        }

        public RelativeSpriteBatch SpriteBatch
        {
            get
            {
                return batch;
            }
        }

        public TPlayerData PlayerData
        {
            get;
            private set;
        }
        #endregion

        #region Initialization

        public Hud(Game game, TPlayerData Data)
        {
            this.PlayerData = Data;
            this.Game = game;
        }

        public abstract void Initialize();

        public virtual void Shutdown()
        {
            // The null check and reset mean that calling Shutdown twice, or before LoadContent,
            // does nothing.
            if (batch != null)
            {
                batch.Dispose();
                batch = null;
            }
        }
        public virtual void LoadContent()
        {
            // LoadContent needs the graphics device service to be registered in the game's
            // services, because its device is used directly on the next line.
            IGraphicsDeviceService graphics = Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            batch = new RelativeSpriteBatch(graphics.GraphicsDevice);
            // backgroundImage is never assigned in this class, so no texture is loaded.
            if (!String.IsNullOrEmpty(backgroundImage))
            {
                backgroundTexture = MotiveUtil.LoadContent<Texture2D>(backgroundImage);
            }
        }
        #endregion 

        #region Update
        public virtual void Update(GameTime GameTime)
        {

        }

        #endregion
        #region Render

        public abstract void Draw(GameTime GameTime);

        #endregion
    }
}
