/*
 * Rules dialog whose vertical tabs each show one page texture. Initialize rebuilds the tab list,
 * choosing the locked or unlocked Pillbug page from Pillbug.IsUnlocked at that time, while
 * PreloadTextures loads every entry of TEXTURE_NAMES during the loading screen, including both
 * Pillbug pages and page_0, which no tab uses.
 */
using System;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Dialogs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon.Menus;
using Microsoft.Xna.Framework.GamerServices;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive.Screens
{
    public class HiveRulesDialog : VerticalTabControlDialogScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer>
    {
        /// <summary>
        /// Tab order differs from array order: indices 9 and 10 come after the Pillbug tab and
        /// index 13 is last, so an entry's position here does not tell where its tab appears.
        /// </summary>
        string[] TEXTURE_NAMES = { "Textures/rules/page_0", "Textures/rules/page_1", "Textures/rules/page_2",
                                    "Textures/rules/page_3", "Textures/rules/page_4", "Textures/rules/page_5",
                                    "Textures/rules/page_6", "Textures/rules/page_7", "Textures/rules/page_8",
                                    "Textures/rules/page_9", "Textures/rules/page_10", "Textures/rules/pillbug_unlock",
                                    "Textures/rules/pillbug", "Textures/rules/page_11"};

        public HiveRulesDialog(Game<HiveGameData, HiveGameSettings, HivePlayerData> game, Screen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer> parentScreen)
            : base(game, parentScreen)
        {
            Initialize();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Clearing after base.Initialize keeps repeated calls from stacking duplicate tabs.
            ClearTabs();
            AddTab("Object of Hive", TEXTURE_NAMES[1]);
            AddTab("Playing the Game", TEXTURE_NAMES[2]);
            AddTab("Moving", TEXTURE_NAMES[3]);
            AddTab("Queen & Beetle", TEXTURE_NAMES[4]);
            AddTab("Beetle", TEXTURE_NAMES[5]);
            AddTab("Grasshopper", TEXTURE_NAMES[6]);
            AddTab("Spider", TEXTURE_NAMES[7]);
            AddTab("Soldier Ant", TEXTURE_NAMES[8]);
            // The choice holds until Initialize runs again; unlocking Pillbug later does not
            // change an existing tab by itself.
            if (!Pillbug.IsUnlocked)
                AddTab("Pillbug - Locked", TEXTURE_NAMES[11]);
            else
                AddTab("Pillbug", TEXTURE_NAMES[12]);
            AddTab("One Hive rule", TEXTURE_NAMES[9]);      
            AddTab("Freedom to Move", TEXTURE_NAMES[10]);
            AddTab("The End of the Game", TEXTURE_NAMES[13]);
        }

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();
            PreloadTextures();
        }

        public void PreloadTextures()
        {
            // Every page is loaded, not only the Pillbug page chosen in Initialize, so the unused
            // one is loaded as well.
            foreach (string textureName in TEXTURE_NAMES)
            {
                AlreVan.GameCommon.MotiveUtil.LoadContent<Texture2D>(textureName);
            }
        }

    }
}
