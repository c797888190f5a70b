/*
 * Loads a key=text table on the first GetString call and keeps it in a static dictionary for all
 * later calls; a found text is formatted with the caller's arguments. If loading fails, the error
 * is logged and the dictionary stays empty, so every key comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Looks up player-facing strings by key in the string table "strings.txt" (one key=text per
    /// line) beside the program. A key missing from the table is returned as it is.
    /// </summary>
    public static class Localizer
    {
        public const string STRING_TABLE_FILE = "strings.txt";

        private static Dictionary<string, string> _strings;

        public static string GetString(string key, params object[] args)
        {
            // The dictionary is kept even when empty, so a failed load is not retried.
            if (_strings == null)
                _strings = Load(STRING_TABLE_FILE);

            string text;
            if (!_strings.TryGetValue(key, out text))
                return key;
            return String.Format(text, args);
        }

        private static Dictionary<string, string> Load(string fileName)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            try
            {
                using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(fileName)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int split = line.IndexOf('=');
                        // Skips lines without '=' or with nothing before it; "a = b=c" gives key
                        // "a" and text "b=c", and a repeated key keeps its last text.
                        if (split > 0)
                            strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.log(LogLevel.ERROR, "Could not read string table \"" + fileName + "\": " + e.Message);
            }
            return strings;
        }
    }
}
