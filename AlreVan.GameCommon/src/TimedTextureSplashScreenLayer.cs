#region File Description
//-----------------------------------------------------------------------------
// TimedTextureSplashScreenLayer.cs
//-----------------------------------------------------------------------------
#endregion

using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon;              //for debugging flags
using Microsoft.Xna.Framework;              //for game
using AlreVan.GameCommon.SplashScreens;             //for TimedSplash screen

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Each frame the whole screen is cleared to BgColor and the texture is drawn on top of it. The
    /// texture's opacity fades in and out according to how much time the owning splash screen has
    /// left.
    /// </summary>
    public class TimedTextureSplashScreenLayer<TGameData, TGameSettings, TPlayerData> : SimpleTextureBackgroundLayer
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
              where TGameSettings : IGameSettings, new()
              where TPlayerData : IPlayerData, new()
    {
        /// <summary>
        /// This colour is used in Draw to clear the device before the base layer draws the texture,
        /// so it fills whatever the image does not cover.
        /// </summary>
        public Color BgColor { get; set; }

        /// <summary>
        /// With no screen attached, this instance cannot be drawn or asked for its opacity, since
        /// both dereference Screen.
        /// </summary>
        public TimedTextureSplashScreenLayer()
            : this(Screen: null, 
                  bgColor: Color.Purple,
                  backgroundImageString: null)
        {
            
        }

        public TimedTextureSplashScreenLayer(IScreen Screen, Color bgColor, string backgroundImageString)
            : base(Screen, backgroundImageString)
        {
            this.BgColor = bgColor;
        }

        public override void Draw(GameTime gameTime)
        {
            // The device is looked up through Screen.Game.Services on every draw, so Screen must
            // already be set by this point.
            var GraphicsDeviceService = this.Screen.Game.Services.GetService(typeof(IGraphicsDeviceService))
                                       as IGraphicsDeviceService;

            GraphicsDeviceService.GraphicsDevice.Clear(BgColor);
            base.Draw(gameTime);
        }

        public override float GetOpacity()
        {
            float opacity = 1.0f;
            // The cast throws unless Screen is a TimedTextureSplashScreen with the same three type
            // arguments.
            TimedTextureSplashScreen<TGameData, TGameSettings, TPlayerData> splash = 
                 (TimedTextureSplashScreen<TGameData, TGameSettings, TPlayerData>)this.Screen;

            // Splashes of 2000 ms or less never fade and stay at opacity 1. Example with a total
            // of 3000 ms: at 2500 ms remaining, 500 ms have elapsed, so opacity is 0.5. At 400 ms
            // remaining, opacity is 0.4. Anywhere in between, it is 1.
            if(splash.TotalDurationInMilliseconds > 2000)
            {
                if (splash.TotalDurationInMilliseconds - splash.RemainingMilliseconds <= 1000)
                {
                    //fade in first second
                    opacity = ((float)splash.TotalDurationInMilliseconds - (float)splash.RemainingMilliseconds) / 1000.0f;

                }
                else if (splash.RemainingMilliseconds <= 1000)
                {
                    //fade out last second
                    opacity = (float)(splash.RemainingMilliseconds) / 1000.0f;
                }
            }

            return opacity;
        }


    }
}
