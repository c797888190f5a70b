/*
 * A splash screen shown for a fixed time. It sets a timed texture layer as its background and
 * counts the remaining milliseconds down on each update while the guide is hidden. It calls
 * SplashIsDone once the time runs out. Becoming visible again restarts the countdown from the full
 * duration.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.SplashScreens
{
    public class TimedTextureSplashScreen<TGameData, TGameSettings, TPlayerData> : SplashScreen<TGameData, TGameSettings, TPlayerData>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        public double TotalDurationInMilliseconds { get; set; }
        public double RemainingMilliseconds { get; set; }

        public TimedTextureSplashScreen(Game<TGameData, TGameSettings, TPlayerData> game,
            string backgroundImage, string backgroundMusic, ScreenIdentifier nextScreenIdentifier,
            Color backgroundColor, double durationInMilliseconds)
            : base(game, backgroundImage, backgroundMusic, nextScreenIdentifier)
        {
            SetBackgroundLayer(
                new TimedTextureSplashScreenLayer<TGameData, TGameSettings, TPlayerData>(
                    this, backgroundColor, backgroundImage));
            this.TotalDurationInMilliseconds = durationInMilliseconds;
            this.RemainingMilliseconds = TotalDurationInMilliseconds;
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
            if (base.Visible)
            {
                RemainingMilliseconds = TotalDurationInMilliseconds;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            if (!GuideUtil.IsVisible)
            {
                // SplashIsDone is called on the first update that finds no time left and on each
                // update after it. With 2000 ms at about 16.7 ms per frame, that is roughly the
                // 121st update, and a duration of 0 ends on the first unpaused update.
                if (RemainingMilliseconds > 0)
                {
                    RemainingMilliseconds -= gameTime.ElapsedGameTime.TotalMilliseconds;
                }
                else
                {
                    SplashIsDone();
                }
            }
        }
    }
}
