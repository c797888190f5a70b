/*
 * Single-player version of the Hive settings menu: it sets the single-player lobby as the previous
 * screen, inserts an AI difficulty selector after the base options are built, and resizes the
 * menu's viewing area to fit the extra row.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Menus;

namespace AlreVan.BoardGames.Hive.Screens
{
    public class HiveGameSettingsMenuScreen_WithAi : HiveGameSettingsMenuScreen
    {
        public HiveGameSettingsMenuScreen_WithAi(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
            : base(game)
        {
            SetPreviousScreen(HiveScreenIdentifier.SinglePlayerLobby);
        }

        public override void SetupOptions()
        {
            base.SetupOptions();
            // The selector goes in at position 2, so base options from that position onward move
            // down by one.
            int difficultyOptionIndex = 2;
            // Picking a label writes the value straight into the game's shared settings.
            GameSettingMenuOption_EnumStrings<HiveSetting_AiDifficulty>.OnValueChanged difficultyOnValueChanged = delegate(HiveSetting_AiDifficulty value)
            {
                Game.Data.GameSettings.AiDifficulty = value;
            };

            // Syncs the control from the settings, casting back to the enum option type to set its
            // value.
            GameSettingMenuOption.RefreshValueFromSettings difficultyRefreshValueFromSettings =
                delegate(GameSettingMenuOption settingReference)
                {
                    ((GameSettingMenuOption_EnumStrings<HiveSetting_AiDifficulty>)settingReference)
                        .SetEnumValue(Game.Data.GameSettings.AiDifficulty);
                };

            // Display text for each difficulty level.
            Dictionary<HiveSetting_AiDifficulty, string> difficultyLabels = new Dictionary
                <HiveSetting_AiDifficulty, string>
            {
                { HiveSetting_AiDifficulty.Easy, "Brood (easy)" },
                { HiveSetting_AiDifficulty.Medium, "Drone (medium)" },
                { HiveSetting_AiDifficulty.Hard, "Worker (hard)" }
            };

            this.InsertSetting
                (difficultyOptionIndex, new GameSettingMenuOption_EnumStrings<HiveSetting_AiDifficulty>
                    ("Difficulty", difficultyOnValueChanged, difficultyRefreshValueFromSettings, difficultyLabels));

            // The height is recomputed from OptionsCount after the insert so the added row fits in
            // the viewing area.
            SetOptionViewingArea(new Rectangle(MENU_VIEWING_AREA_X, MENU_VIEWING_AREA_Y, MENU_VIEWING_AREA_WIDTH, HEIGHT_PER_OPTION * OptionsCount));
        }

        private void AiDifficultyOnValueChanged(HiveSetting_AiDifficulty value)
        {
            Game.Data.GameSettings.AiDifficulty = value;
        }
        private void AiDifficultyRefreshValueFromSettings(GameSettingMenuOption settingReference)
        {
            ((GameSettingMenuOption_EnumStrings<HiveSetting_AiDifficulty>)settingReference)
                        .SetEnumValue(Game.Data.GameSettings.AiDifficulty);
        }
    }
}
