/*
 * Builds the button legend for a texture sequence screen. B reads "Back" when there is more than
 * one texture, and A reads "Next", or "Done" on the last texture. UpdateLegend does nothing before
 * content has loaded, and it runs once during loading. Otherwise the entries keep their labels
 * until UpdateLegend is called again, for example after the active texture changes.
 */
using Microsoft.Xna.Framework.Input;

using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon
{
    public class TextureSequenceScreenLegendLayer<TGameData, TGameSettings, TPlayerData> : LegendScreenLayer
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        private TextureSequenceScreen<TGameData, TGameSettings, TPlayerData> _screen;

        public override IScreen Screen
        {
            get { return _screen; }
            // Assigning a screen that is not this texture sequence screen type throws an invalid
            // cast.
            protected set { _screen = (TextureSequenceScreen<TGameData, TGameSettings, TPlayerData>)value; }
        }

        string PREV_FRAME_STRING = "Back";
        string LAST_FRAME_STRING = "Done";
        string NEXT_FRAME_STRING = "Next";

        public TextureSequenceScreenLegendLayer(TextureSequenceScreen<TGameData, TGameSettings, TPlayerData> screen, bool useSmallButtons)
            : base(screen, useSmallButtons)
        {
        }

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();

            UpdateLegend();
        }

        public void UpdateLegend()
        {
            if (ContentHasBeenLoaded())
            {
                // Entries are cleared first so repeated calls do not add duplicates.
                ClearEntries();

                if (_screen.GetNumTextures() > 1)
                {
                    AddLegendEntry(Buttons.B, PREV_FRAME_STRING);
                }

                // Example: index 2 of 3 textures gives 3 >= 3, so A shows "Done". With zero
                // textures, index 0 also gives "Done".
                bool onLastFrame = _screen.GetActiveTextureIndex() + 1 >= _screen.GetNumTextures();
                string nextString = onLastFrame ? LAST_FRAME_STRING : NEXT_FRAME_STRING;

                AddLegendEntry(Buttons.A, nextString);
            }
        }
    }
}
