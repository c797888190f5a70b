/*
 * Loads every listed model, shader, font and texture inside the running game and asserts that each
 * one and each named shader technique is non-null. The check is one iterator that yields only at
 * its end, so GameFixture.Run runs it through in a single step.
 */
using System.Collections;
using AlreVan.BoardGames.Hive.Tests;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Assert = Xunit.Assert;

namespace Hive.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        readonly GameFixture game;

        public ContentTests(GameFixture fixture)
        {
            game = fixture;
        }

        /// <summary>
        /// Loads every asset of GAPS.md §8 by the name the code uses, through MotiveUtil.LoadContent
        /// (models also get their mesh effects replaced by Shaders/AlreVan there), in the running game.
        /// </summary>
        [Fact]
        public void EveryAssetTheCodeNamesLoads()
        {
            game.Run(LoadEveryAsset());
        }

        IEnumerable LoadEveryAsset()
        {
            // Model names are joined with backslashes, while the shader, font and texture names
            // below use forward slashes; both forms must resolve.
            foreach (string name in new[] { "Ant\\ant", "Beetle\\beetle", "Grasshopper\\grasshopper", "Queen\\queen",
                                            "Spider\\spider", "Pillbug\\pillbug", "Wand\\Kunai", "Tile\\tile" })
                Assert.NotNull(MotiveUtil.LoadContent<Model>("Models\\" + name));

            Effect effect = MotiveUtil.LoadContent<Effect>("Shaders/AlreVan");
            // Each of the four technique names must be present in the loaded effect.
            foreach (string technique in new[] { "TexturedObject", "ColoredObject", "CellShadedTexturedObject", "CellShadedColoredObject" })
                Assert.NotNull(effect.Techniques[technique]);

            foreach (string name in new[] { "BankGothicMedium33", "BankGothicMedium33Selected", "GillSansBold20", "GillSansBold24",
                                            "GillSansBold32", "GillSansBold60", "MainMenu", "FpsFont" })
                Assert.NotNull(MotiveUtil.LoadContent<SpriteFont>("Fonts/" + name));

            string[] textures = { "loading_screen", "alrevan_logo_black_bg_870x370", "fenmetia_logo_pin_style", "fenmetia_logo_pin_trans",
                                  "title_frame", "hive_lobby_bg", "black_bg", "main_game_bg", "pause_overlay_hive", "pause_overlay",
                                  "game_over_empty", "semiTransparentPixel", "menu_cursor_overlay", "PlayHiveLikeAChampion",
                                  "tilebgleft", "2dTiles/tilesprites", "unlockableExtra_Pillbug", "xboxControllerGuide_40",
                                  "xboxControllerStart_64", "64px-Nuvola_person_icon", "64px-default_ai_gamer_picture",
                                  "HiveSetting_Color_P1_IsWhite", "HiveSetting_Color_P1_IsBlack", "HiveSetting_Color_Random",
                                  "HiveSetting_WhoGoesFirst_P1", "HiveSetting_WhoGoesFirst_P2", "HiveSetting_WhoGoesFirst_Random",
                                  "rules/pillbug_unlock", "rules/pillbug" };
            // Texture names may carry subfolders, such as the 2dTiles and rules entries.
            foreach (string name in textures)
                Assert.NotNull(MotiveUtil.LoadContent<Texture2D>("Textures/" + name));
            // Nine buttons times two size suffixes, _40 and _80, make eighteen textures.
            foreach (string button in new[] { "ButtonA", "ButtonB", "ButtonX", "ButtonY", "Start", "LeftThumbstick", "RightThumbstick", "LeftShoulder", "RightShoulder" })
                foreach (string size in new[] { "_40", "_80" })
                    Assert.NotNull(MotiveUtil.LoadContent<Texture2D>("Textures/xboxController" + button + size));
            // The bound is inclusive, so rules pages page_0 to page_11 are loaded, twelve in all.
            for (int page = 0; page <= 11; ++page)
                Assert.NotNull(MotiveUtil.LoadContent<Texture2D>("Textures/rules/page_" + page));
            yield break;
        }
    }
}
