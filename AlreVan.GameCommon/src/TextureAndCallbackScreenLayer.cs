using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Used in conjunction with TextureAndCallbackSequenceScreen to have
    /// the callback (or the screen) specify a sequence of texture backgrounds
    /// to be displayed.
    /// </summary>
    /// <typeparam name="TGameData"></typeparam>
    /// <typeparam name="TGameSettings"></typeparam>
    /// <typeparam name="TPlayerData"></typeparam>
    public class TextureAndCallbackScreenLayer<TGameData, TGameSettings, TPlayerData> : SimpleTextureScreenLayer
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        public TextureAndCallbackSequenceScreen<TGameData, TGameSettings, TPlayerData>.OnDraw OnDraw { get; set; }
        public TextureAndCallbackSequenceScreen<TGameData, TGameSettings, TPlayerData>.OnEnter OnEnter { get; set; }
        public TextureAndCallbackSequenceScreen<TGameData, TGameSettings, TPlayerData>.OnExit OnExit { get; set; }

        /// <summary>
        /// All three callbacks are stored as given, with no null check.
        /// </summary>
        public TextureAndCallbackScreenLayer(IScreen Screen,
                                             string ImagePath,
                                             TextureAndCallbackSequenceScreen<TGameData, TGameSettings, TPlayerData>.OnDraw drawCallback,
                                             TextureAndCallbackSequenceScreen<TGameData, TGameSettings, TPlayerData>.OnEnter enterCallback,
                                             TextureAndCallbackSequenceScreen<TGameData, TGameSettings, TPlayerData>.OnExit exitCallback)
            : base(Screen, ImagePath)
        {
            OnDraw = drawCallback;
            OnEnter = enterCallback;
            OnExit = exitCallback;
        }

        /// <summary>
        /// Callbacks draw on top of the base image.
        /// </summary>
        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
            // A layer with no draw callback, as AddTextureByName makes, shows only its image.
            if (OnDraw != null) OnDraw(spriteBatch);
        }
    }
}
