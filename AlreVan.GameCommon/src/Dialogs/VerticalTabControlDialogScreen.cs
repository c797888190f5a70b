/*
 * A modal dialog that shows a vertical list of tabs, each a name paired with a texture, where the
 * pad moves the active tab up or down. AddTab only queues a name and texture file and raises a
 * flag. LoadContent_DuringLoadingScreen runs either directly or from the next Update that sees the
 * flag. It loads each queued texture, moves it into the loaded list and selects the first tab if
 * none is active. GetTabs and ActiveTabIndex expose the loaded tabs and the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Dialogs
{
    public class VerticalTabControlDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> : ModalDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        public VerticalTabControlDialogScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> VerticalTabControlDialogScreenLayer;

        private bool _mustLoadContent;
        private List<Pair<string, Texture2D>> tabsAndContent;
        /// <summary>
        /// -1 means no active tab, and the setter forces it whenever the loaded list is empty.
        /// </summary>
        private int _activeTabIndex = -1;
        public int ActiveTabIndex
        {
            get
            {
                return _activeTabIndex;
            }
            // Moves only one step toward the assigned value, wrapping at both ends, so assigning 5
            // at index 0 still gives 1. With 3 tabs, index 2 incremented gives (2+1)%3 = 0, and
            // index 0 decremented gives (0+3-1)%3 = 2. An equal value leaves the index unchanged.
            private set
            {
                if (tabsAndContent.Count == 0)
                {
                    _activeTabIndex = -1;
                    return;
                }
                if (value > _activeTabIndex)
                    _activeTabIndex = (_activeTabIndex + 1) % tabsAndContent.Count;
                else if (value < _activeTabIndex)
                    _activeTabIndex = ((_activeTabIndex + tabsAndContent.Count - 1) % tabsAndContent.Count);
            }
        }
        private List<Pair<string, string>> tabsAndFilenames;

        public VerticalTabControlDialogScreen(Game<TGameData, TGameSettings, TPlayerData> game, Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> parentScreen)
            : base(game, parentScreen)
        {
            RemoveLayer(LegendScreenLayer);
            // Must run before ActiveTabIndex is touched, because the setter reads
            // tabsAndContent.Count and both lists are null until ClearTabs creates them.
            ClearTabs();
            VerticalTabControlDialogScreenLayer = new VerticalTabControlDialogScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>(this);
            AddLayer(VerticalTabControlDialogScreenLayer);
        }

        public void ClearTabs()
        {
            tabsAndContent = new List<Pair<string, Texture2D>>();
            tabsAndFilenames = new List<Pair<string, string>>();
            // With the new lists empty, the setter sets -1 whatever tab was active.
            ActiveTabIndex = -1;
        }
        public void AddTab(String tabName, String textureFilename)
        {
            tabsAndFilenames.Add(new Pair<string, string>(tabName, textureFilename));
            _mustLoadContent = true;
            
        }

        /// <summary>
        /// Returns the live list, not a copy, so it grows when queued tabs are loaded.
        /// </summary>
        public List<Pair<string, Texture2D>> GetTabs()
        {
            return tabsAndContent;
        }
        public bool ContentIsReady()
        {
            return !_mustLoadContent;
        }

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();

            // Load any textures for this screen
            if (tabsAndFilenames != null)
            {
                foreach (var tabNameAndFilename in tabsAndFilenames)
                {
                    var content = MotiveUtil.LoadContent<Texture2D>(tabNameAndFilename.Second);
                    tabsAndContent.Add(new Pair<string, Texture2D>(tabNameAndFilename.First, content));
                }
                tabsAndFilenames.Clear();
                // From -1, assigning 0 steps to (-1+1)%Count = 0, the first tab. An existing
                // selection is kept when more tabs are loaded later.
                if (ActiveTabIndex < 0 && tabsAndContent.Count > 0)
                {
                    ActiveTabIndex = 0;
                }

            }
            _mustLoadContent = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Load the textures if needed
            if (_mustLoadContent)
            {
                LoadContent_DuringLoadingScreen();
            }

            // Move between tabs with the d-pad or the left thumbstick
            if (InputHelper.GamePads[GetPlayerIndexThatOpenedDialog()].WasPressed(Buttons.DPadDown) ||
                InputHelper.GamePads[GetPlayerIndexThatOpenedDialog()].WasPressed(Buttons.LeftThumbstickDown))
            {
                ActiveTabIndex++;
                Sound.PlayDirect(HiveSound.Navigate);
            }
            else if (InputHelper.GamePads[GetPlayerIndexThatOpenedDialog()].WasPressed(Buttons.DPadUp) ||
                     InputHelper.GamePads[GetPlayerIndexThatOpenedDialog()].WasPressed(Buttons.LeftThumbstickUp))
            {
                ActiveTabIndex--;
                Sound.PlayDirect(HiveSound.Navigate);
            }
        }
    }
}
