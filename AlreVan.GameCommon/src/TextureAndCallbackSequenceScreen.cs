/*
 * Extends the texture sequence screen so that each layer carries its own draw, enter and exit
 * callbacks. Layers made through the methods shown here, including the overridden
 * AddTextureByName, are callback layers, which is what the casts in the active-layer getters rely
 * on. When the active index moves, the outgoing layer's exit callback is read and invoked before
 * the base class changes the index, and the incoming layer's enter callback after it. Null
 * callbacks are skipped, and Next and Prev do not fire an enter callback once a step has sent the
 * game back to the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// This screen displays a sequence of background layers, going and returning to the main menu.
    /// </summary>
    public class TextureAndCallbackSequenceScreen<TGameData, TGameSettings, TPlayerData>
        : TextureSequenceScreen<TGameData, TGameSettings, TPlayerData>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        #region Supporting classes

        /// <summary>
        /// Signatures of the per-layer callbacks; the static DoNothing and PlaySound below take no
        /// arguments, so either can be passed as an enter or exit callback.
        /// </summary>
        public delegate void OnDraw(RelativeSpriteBatch relativeSpriteBatch);
        public delegate void OnEnter();
        public delegate void OnExit();

        #endregion

        #region Properties

        public OnDraw ActiveDrawDelegate { get; set; }
        /// <summary>
        /// Only ever set to false, both here and after each step.
        /// </summary>
        public bool FirstOnEnterCalled { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor runs first and already calls the overridden AddTextureByName and
        /// SetActiveTextureIndex, so the first background becomes a callback layer with null
        /// callbacks before this body runs.
        /// </summary>
        public TextureAndCallbackSequenceScreen(Game<TGameData, TGameSettings, TPlayerData> game, string firstBackgroundImage, string backgroundMusic, bool useSmallButtons)
            : base(game, firstBackgroundImage, backgroundMusic, useSmallButtons)
        {
            FirstOnEnterCalled = false;
        }
        #endregion

        #region Interface Methods

        public static void DoNothing()
        { }

        public static void PlaySound()
        {
            Sound.PlayDirect(HiveSound.Quick_Match);
        }

        /// <summary>
        /// Short form for layers that only need drawing: enter and exit get DoNothing rather than
        /// null.
        /// </summary>
        public void AddTextureAndCallbacks(string textureName, OnDraw drawCallback)
        {
            AddTextureAndCallbacks(textureName, drawCallback, DoNothing, DoNothing);
        }

        /// <summary>
        /// Adds a single background texture layer for display with the name textureName.
        /// This function will be called for each background texture added.
        /// Typically it's only called from the constructor in the derived class.
        /// </summary>
        public void AddTextureAndCallbacks(string textureName, OnDraw drawCallback, OnEnter enterCallback, OnExit exitCallback)
        {
            if (!string.IsNullOrEmpty(textureName))
            {
                TextureAndCallbackScreenLayer<TGameData, TGameSettings, TPlayerData> textureLayer = 
                    new TextureAndCallbackScreenLayer<TGameData, TGameSettings, TPlayerData>(this, textureName, drawCallback, enterCallback, exitCallback);
                // Hidden until SetActiveTextureIndex makes it the active layer.
                textureLayer.IsVisible = false;
                // LayerSequence drives Next and Prev stepping, while AddLayer registers the layer
                // with the screen itself.
                LayerSequence.Add(textureLayer);
                AddLayer(textureLayer);
            }
            else
            {
                // An empty or null name is logged and no layer is added.
                Logger.log(LogLevel.ERROR, "Tried to create a texture and callback layer but passed a null texture!");
            }
        }

        public override void AddTextureByName(string textureName)
        {
            // Plain texture names still become callback layers, with null callbacks that the
            // callers below skip.
            AddTextureAndCallbacks(textureName, null, null, null);
        }
        #endregion

        #region Active Texture

        private OnEnter GetActiveEnterCallback()
        {
            // The active index must lie inside LayerSequence; the list indexer throws otherwise.
            TextureAndCallbackScreenLayer<TGameData, TGameSettings, TPlayerData> activeLayer =
                (TextureAndCallbackScreenLayer<TGameData, TGameSettings, TPlayerData>)LayerSequence[GetActiveTextureIndex()];
            return activeLayer.OnEnter;
        }

        private OnExit GetActiveExitCallback()
        {
            TextureAndCallbackScreenLayer<TGameData, TGameSettings, TPlayerData> activeLayer =
                (TextureAndCallbackScreenLayer<TGameData, TGameSettings, TPlayerData>)LayerSequence[GetActiveTextureIndex()];
            return activeLayer.OnExit;
        }

        protected override void SetActiveTextureIndex(int textureIndex)
        {
            // -1 means no layer has been active yet, as in the call from the base constructor, so
            // there is no layer to exit and no enter callback is fired.
            if (GetActiveTextureIndex() == -1)
            {
                base.SetActiveTextureIndex(textureIndex);
                return;
            }

            // Read before the base call changes the index, so this is the outgoing layer's
            // callback; the enter getter afterwards returns the incoming one.
            OnExit activeExitCallback = GetActiveExitCallback();
            if (activeExitCallback != null) activeExitCallback();

            base.SetActiveTextureIndex(textureIndex);

            OnEnter activeEnterCallback = GetActiveEnterCallback();
            if (activeEnterCallback != null) activeEnterCallback();
        }

        protected override void Next()
        {
            OnExit activeExitCallback = GetActiveExitCallback();
            if (activeExitCallback != null) activeExitCallback();

            base.Next();

            // Stepping past the last layer makes base.Next return to the main menu by setting
            // NextScreenIdentifier. With three layers at index 2, the next index 3 is past the
            // end, so no enter callback is fired here.
            if (Game.Data.NextScreenIdentifier != ScreenIdentifier.MainMenu)
            {
                OnEnter activeEnterCallback = GetActiveEnterCallback();
                if (activeEnterCallback != null) activeEnterCallback();

                FirstOnEnterCalled = false;
            }
        }

        protected override void Prev()
        {
            OnExit activeExitCallback = GetActiveExitCallback();
            if (activeExitCallback != null) activeExitCallback();

            base.Prev();

            // base.Prev returns to the main menu when the active index is 0 or below, which skips
            // this block.
            if (Game.Data.NextScreenIdentifier != ScreenIdentifier.MainMenu)
            {
                OnEnter activeEnterCallback = GetActiveEnterCallback();
                if (activeEnterCallback != null) activeEnterCallback();

                FirstOnEnterCalled = false;
            }
        }
        #endregion
    }
}
