using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// This screen displays a sequence of background layers, going and returning to the main menu.
    /// </summary>
    public class TextureSequenceScreen<TGameData, TGameSettings, TPlayerData>
        : Screen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        /// <summary>
        /// Holds only the picture layers, in display order; the legend layer is added to the screen
        /// but never to this list, so indices here are picture positions.
        /// </summary>
        protected virtual List<IScreenLayer> LayerSequence { get; set; }
        private TextureSequenceScreenLegendLayer<TGameData, TGameSettings, TPlayerData> _legendLayer;

        #region Public fields and properties

        public Color FontColor
        {
            get { return _legendLayer.FontColor; }
            set { _legendLayer.FontColor = value; }
        }
        /// <summary>
        /// Reading gives false while no legend layer exists; setting creates one with small buttons
        /// if needed before changing visibility.
        /// </summary>
        public bool ShowPrevAndNext
        {
            get { return (_legendLayer != null && _legendLayer.IsVisible); }
            set
            {
                if (_legendLayer == null)
                {
                    _legendLayer = new TextureSequenceScreenLegendLayer<TGameData, TGameSettings, TPlayerData>(this, true);
                }
                _legendLayer.IsVisible = value;
                if (_legendLayer.IsVisible) _legendLayer.UpdateLegend();
            }
        }
        #endregion

        /// <summary>
        /// Stays -1 until the first SetActiveTextureIndex call, so the previous-index check there
        /// skips hiding on first use.
        /// </summary>
        private int _activeTextureIndex = -1;

        #region Constructors

        public TextureSequenceScreen(Game<TGameData, TGameSettings, TPlayerData> game, string firstBackgroundImage, string backgroundMusic, bool useSmallButtons)
            : base(game, firstBackgroundImage, backgroundMusic)
        {
            LayerSequence = new List<IScreenLayer>();
            _legendLayer = new TextureSequenceScreenLegendLayer<TGameData, TGameSettings, TPlayerData>(this, useSmallButtons);
            // Set after _legendLayer is assigned, so the setter reuses this layer rather than
            // creating one with small buttons.
            ShowPrevAndNext = true;
            AddLayer(_legendLayer);
            if (!string.IsNullOrEmpty(firstBackgroundImage))
            {
                AddTextureByName(firstBackgroundImage);
            }
            // Runs even when no picture was added; index 0 is then out of range and nothing is
            // shown, but the legend is still refreshed.
            SetActiveTextureIndex(0);
        }
        #endregion

        #region Public Methods

        public int GetActiveTextureIndex()
        {
            return _activeTextureIndex;
        }

        public int GetNumTextures()
        {
            return LayerSequence.Count;
        }

        public void SetTextureSequenceByFileName(List<string> textureNames)
        {
            // Clears only the sequence list; layers already passed to AddLayer remain on the
            // screen, hidden (the picture shown until now is hidden first).
            foreach (IScreenLayer layer in LayerSequence) layer.IsVisible = false;
            LayerSequence.Clear();
            foreach (string textureName in textureNames)
            {
                if (!string.IsNullOrEmpty(textureName))
                {
                    AddTextureByName(textureName);
                }
            }
            // Resets to the first picture and moves the legend above all pictures.
            DoneAddingTextures();
        }

        /// <summary>
        /// Adds a single background texture layer for display with the name textureName.
        /// This function will be called for each background texture added.
        /// Typically it's only called from the constructor in the derived class.
        /// </summary>
        public virtual void AddTextureByName(string textureName)
        {
            if (!string.IsNullOrEmpty(textureName))
            {
                IBackgroundLayer textureLayer = new SimpleTextureBackgroundLayer(this, textureName);
                textureLayer.IsVisible = false;
                LayerSequence.Add(textureLayer);
                AddLayer(textureLayer);
            }
        }

        /// <summary>
        /// Should be called once, after all background texture layers have been added.
        /// Typically it's only called from the constructor in the derived class.
        /// </summary>
        public void DoneAddingTextures()
        {
            SetActiveTextureIndex(0);
            // Draw order one past the picture count keeps the legend drawn on top, e.g. 3 pictures
            // give order 4.
            _legendLayer.DrawOrder = GetNumTextures() + 1;
        }
        #endregion

        #region Update

        /// <summary>
        /// Update each layer.
        /// You can override this function in a sub-class to do any additional update handling
        /// that is required for that sub-class.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Handle input for this layer
            if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)].WasPressed(Buttons.A))
            {
                Next();
            }
            else if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)].WasPressed(Buttons.B))
            {
                Prev();
            }
        }

        #endregion

        #region Active Texture

        protected virtual void SetActiveTextureIndex(int textureIndex)
        {
            int prevActiveIndex = GetActiveTextureIndex();
            // The range check avoids an exception when the old index is -1 or the list has shrunk
            // since it was set.
            if (LayerSequence != null && prevActiveIndex >= 0 && prevActiveIndex < LayerSequence.Count)
            {
                if (LayerSequence[prevActiveIndex] != null) LayerSequence[prevActiveIndex].IsVisible = false;
            }
            // Any value is stored, even out of range; the range check below then simply shows no
            // picture.
            _activeTextureIndex = textureIndex;
            int activeIndex = GetActiveTextureIndex();
            if (LayerSequence != null && activeIndex >= 0 && activeIndex < LayerSequence.Count)
            {
                if (LayerSequence[activeIndex] != null) LayerSequence[activeIndex].IsVisible = true;
            }
            _legendLayer.UpdateLegend();
        }

        protected virtual void Next()
        {
            int nextIndex = GetActiveTextureIndex() + 1;
            // Stepping past the last picture leaves the screen instead of wrapping.
            if (nextIndex >= LayerSequence.Count)
            {
                ReturnToMainMenu();
            }
            else
            {
                SetActiveTextureIndex(nextIndex);
            }
        }

        protected virtual void Prev()
        {
            // Stepping back from the first picture leaves the screen as well.
            if (GetActiveTextureIndex() <= 0)
            {
                ReturnToMainMenu();
            }
            else
            {
                SetActiveTextureIndex(GetActiveTextureIndex() - 1);
            }
        }

        private void ReturnToMainMenu()
        {
            // Resetting to the first picture means the sequence starts from the beginning the next
            // time this screen is shown.
            SetActiveTextureIndex(0);
            Game.Data.NextScreenIdentifier = ScreenIdentifier.MainMenu;
        }
        #endregion
    }
}
