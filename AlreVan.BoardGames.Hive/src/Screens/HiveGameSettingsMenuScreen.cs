/*
 * Builds the game-setup menu, where each option pairs a setter that writes the chosen value into
 * Game.Data.GameSettings with a refresh callback that loads the current stored value back into the
 * option. SetupOptions clears and rebuilds the whole list, adding the Pillbug option only when
 * Pillbug.IsUnlocked is true at that moment, then sizes the visible menu area from the option
 * count.
 */
using System;
using System.Collections.Generic;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Menus;
using AlreVan.BoardGames.Hive.GamePieces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace AlreVan.BoardGames.Hive.Screens
{
    public class HiveGameSettingsMenuScreen : SettingsMenuScreen<HiveGameData, HiveGameSettings, HivePlayerData>
    {
        private static string BG_IMAGE = "Textures/title_frame";
        /// <summary>
        /// The music key is the enum member's name as a string.
        /// </summary>
        private static string BG_MUSIC = HiveSound.PutTheUnreachablesToSea.ToString();

        /// <summary>
        /// Each option gets 75 units of height in a viewing area that starts at (185, 265) and is
        /// 550 wide.
        /// </summary>
        public const int HEIGHT_PER_OPTION = 75;
        public const int MENU_VIEWING_AREA_X = 185;
        public const int MENU_VIEWING_AREA_Y = 265;
        public const int MENU_VIEWING_AREA_WIDTH = 550;

        public HiveGameSettingsMenuScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
            : base(game, BG_IMAGE, BG_MUSIC)
        {
            // SetupOptions is virtual and runs from this constructor, so an override executes
            // before any derived constructor body and must not rely on fields set there.
            SetupOptions();
        }

        public virtual void SetupOptions()
        {
            // Clearing first lets SetupOptions run again without duplicating entries.
            ClearSettings();
            // The dictionary maps each enum value to the texture shown for it; the refresh lambda
            // casts its argument back to the concrete option type, so it must be given this same
            // option.
            AddSetting(new GameSettingMenuOption_EnumTextures<HiveSetting_Colors>("Color",
                                                (value) => Game.Data.GameSettings.Colors = value,
                                                (settingReference) => ((GameSettingMenuOption_EnumTextures<HiveSetting_Colors>)settingReference).SetEnumValue(Game.Data.GameSettings.Colors),
                                                new Dictionary<HiveSetting_Colors, string>()
                                                {
                                                    {HiveSetting_Colors.P1_IsWhite, "Textures/HiveSetting_Color_P1_IsWhite"},
                                                    {HiveSetting_Colors.P1_IsBlack,"Textures/HiveSetting_Color_P1_IsBlack"},
                                                    {HiveSetting_Colors.Random,"Textures/HiveSetting_Color_Random"}
                                                }));
            AddSetting(new GameSettingMenuOption_EnumTextures<HiveSetting_WhoGoesFirst>("First Move",
                                                (value) => Game.Data.GameSettings.WhoGoesFirst = value,
                                                (settingReference) => ((GameSettingMenuOption_EnumTextures<HiveSetting_WhoGoesFirst>)settingReference).SetEnumValue(Game.Data.GameSettings.WhoGoesFirst),
                                                new Dictionary<HiveSetting_WhoGoesFirst, string>()
                                                {
                                                    {HiveSetting_WhoGoesFirst.P1,"Textures/HiveSetting_WhoGoesFirst_P1"},
                                                    {HiveSetting_WhoGoesFirst.P2,"Textures/HiveSetting_WhoGoesFirst_P2"},
                                                    {HiveSetting_WhoGoesFirst.Random,"Textures/HiveSetting_WhoGoesFirst_Random"}
                                                }));
            AddSetting(new GameSettingMenuOption_Bool("Tournament Rules",
                                                (value) => Game.Data.GameSettings.TournamentRules = value,
                                                (settingReference) => ((GameSettingMenuOption_Bool)settingReference).SetValue(Game.Data.GameSettings.TournamentRules)
                                                ));

            // Without the unlock no Pillbug option is shown, leaving PillbugEnabled at whatever
            // value the settings already hold.
            if (Pillbug.IsUnlocked)
            {
                AddSetting(new GameSettingMenuOption_Bool("Allow Pillbug",
                                                    (value) => Game.Data.GameSettings.PillbugEnabled = value,
                                                    (settingReference) => ((GameSettingMenuOption_Bool)settingReference).SetValue(Game.Data.GameSettings.PillbugEnabled)
                                                    ));
            }

            // Height is 75 times the option count, so three options give 225 and four give 300;
            // OptionsCount is read after every AddSetting call, so it includes the Pillbug option
            // when present.
            SetOptionViewingArea(new Rectangle(MENU_VIEWING_AREA_X, MENU_VIEWING_AREA_Y, MENU_VIEWING_AREA_WIDTH, HEIGHT_PER_OPTION * OptionsCount));

        }

        public override IMenuScreenLayer CreateMenuLayer()
        {
            return new SettingsMenuScreenLayer(this);
        }

    }
}
