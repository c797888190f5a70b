/*
 * Accepts a typed code, normalises it, hashes it and compares the hash with two stored values to
 * unlock or re-lock the Pillbug extra. Either change is followed by rebuilding the options of the
 * three settings screens and re-initialising the rules dialog so they reflect the new state. Only
 * an unlock also sends the game to the main menu. The list of extras gains a Pillbug entry that
 * carries its lock state at the time of the call.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Dialogs;
using AlreVan.GameCommon.Screens;

using Microsoft.Xna.Framework;

#endregion

namespace AlreVan.BoardGames.Hive.Screens
{
    public class HiveUnlockScreen : UnlockScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer>
    {
        private static string BG_MUSIC = HiveSound.MenuMusic.ToString();
        /// <summary>
        /// These are compared only with the hash of the normalised entered code.
        /// </summary>
        private static string PILLBUG_UNLOCK_HASH = "3986ba2c8c4d8d73db4f1c040bddc4d8";
        private static string PILLBUG_RELOCK_HASH = "7536a66a66efcdb19d6d0f1b26ffdd83";
        /// <summary>
        /// GetCodeFromThisGame returns this value unchanged.
        /// </summary>
        private static string HIVE_UNLOCK_CODE = "425D DCCA";

        public HiveUnlockScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
            : base(game)
        {

        }

        public override string GetCodeFromThisGame()
        {
            return HIVE_UNLOCK_CODE;
        }

        public override void ProcessUnlockCode(string codeEntered)
        {
            // Remove any characters that aren't alphanumeric to make the code more robust
            codeEntered = System.Text.RegularExpressions.Regex.Replace(codeEntered, @"[^0-9a-zA-Z]+", "");
            // After stripping and lower-casing, entries that differ only in case, spaces or
            // punctuation hash alike; for example, "Ab-12 c" and "ab12C" both become "ab12c".
            codeEntered = codeEntered.ToLower();

            string md5Hash = MotiveUtil.MD5(codeEntered);

            if (md5Hash == PILLBUG_UNLOCK_HASH)
            {
                Pillbug.Unlock();

                UpdateGameAfterChangingExtras();

                MessageBoxUtil.Notify(
                    "Pillbug Unlocked!",
                    4000);
                // Only the unlock branch changes the next screen; re-locking and unrecognised
                // codes stay on this screen.
                Game.Data.NextScreenIdentifier = ScreenIdentifier.MainMenu;
            }
            else if (md5Hash == PILLBUG_RELOCK_HASH)
            {
                // Re-locking writes false under the "pillbugIsUnlocked" key directly.
                PersistentKeyValueStore.GetSingleton().Set("pillbugIsUnlocked", false);

                UpdateGameAfterChangingExtras();

                MessageBoxUtil.Notify(
                    "Pillbug RE-LOCKED.\n" +
                    "Enter your original code to unlock it again.",
                        4000);
            }
            else
            {
                MessageBoxUtil.Notify(
                    "Code not recognized. Please try again.");
            }
        }

        /// <summary>
        /// Each cast assumes the screen registered under that identifier has exactly this type; a
        /// screen of any other type makes the cast throw InvalidCastException.
        /// </summary>
        private void UpdateGameAfterChangingExtras()
        {
            //Tell the settings screens that extras were unlocked
            HiveGameSettingsMenuScreen settingsScreen =
                (HiveGameSettingsMenuScreen)Game.GetScreenByIdentifier(HiveScreenIdentifier.GameSettingsScreen);
            settingsScreen.SetupOptions();

            HiveGameSettingsMenuScreen_WithAi settingsScreen_WithAi =
                (HiveGameSettingsMenuScreen_WithAi)Game.GetScreenByIdentifier(HiveScreenIdentifier.GameSettingsScreen_WithAi);
            settingsScreen_WithAi.SetupOptions();

            HiveGameSettingsMenuScreen_Online settingsScreen_Network =
                (HiveGameSettingsMenuScreen_Online)Game.GetScreenByIdentifier(HiveScreenIdentifier.GameSettingsScreen_Online);
            settingsScreen_Network.SetupOptions();

            // Update rules dialog screen too.
            HiveRulesDialog rulesDialog = (HiveRulesDialog)((DialogWrapperScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer>)Game.GetScreenByIdentifier(
                                                                                        HiveScreenIdentifier.Instructions)).GetDialogScreen();
            // The rules dialog sits inside a DialogWrapperScreen, so it is unwrapped with
            // GetDialogScreen before Initialize.
            rulesDialog.Initialize();
        }

        public override List<UnlockableExtra> GetUnlockableExtras()
        {
            List<UnlockableExtra> unlockableExtras = base.GetUnlockableExtras();

            // The entry is appended after the base extras with the lock state read now, so the
            // list must be fetched again after an unlock or re-lock.
            unlockableExtras.Add(
                new UnlockableExtra(
                    "Hive",
                    "Pillbug",
                    "Textures/unlockableExtra_Pillbug",
                    "Get code from package of Pillbug expansion pieces for the physical board game.",
                    Pillbug.IsUnlocked
                )
            );

            return unlockableExtras;
        }
    }
}
