/*
 * Holds game-wide names and paths as public fields with defaults, and Load fills them by XML
 * deserialization from a title-container file.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using System.IO;

namespace AlreVan.GameCommon
{
    public class Settings
    {
        public string MediaPath = "Content\\";
        public string WindowTitle = "AlreVan Game Studios";
        public string CONTAINER_NAME = "AlreVan";
        public string GAME_NAME = "Hive";
        public string AudioFile = "Audio\\hive";
        public string VERSION = "0.9";
        public string MENUFONT = "Fonts/BankGothicMedium33";
        public string MENUFONTSELECTED = "Fonts/BankGothicMedium33Selected";

        public static Settings Load(string fileName)
        {
            Settings settings;
            try
            {
                // Any exception while opening or deserializing, such as a missing file or
                // malformed XML, is logged at ERROR level and replaced by a fresh instance holding
                // the default field values.
                using (Stream stream = TitleContainer.OpenStream(fileName))
                {
                    // Public fields absent from the XML keep their initializer defaults, since
                    // XmlSerializer constructs the object before filling it.
                    XmlSerializer reader = new XmlSerializer(typeof(Settings));
                    settings = (Settings)reader.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Logger.log(LogLevel.ERROR, "Exception while trying to open and read Settings file \"" + fileName + "\": ");
                Logger.log(LogLevel.ERROR, "" + e);
                Logger.log(LogLevel.ERROR, "Will fall back to using default settings for now.");
                settings = new Settings();
            }
            return settings;
        }
    }
}
