/*
 * Keeps a dictionary of string keys and values in one file in the application's isolated storage,
 * written as key KEY_VALUE_DELIM value pairs joined by PAIR_DELIM. Initialize loads the file, a
 * missing or unreadable file giving an empty store, and every Set writes the whole store back
 * through Save. A single shared instance is meant to be made once through CreateSingleton and then
 * fetched with GetSingleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.IsolatedStorage;
using System.IO;
using System.Text.RegularExpressions;

// ReSharper disable once CheckNamespace
// Intentionally left in the same namespace as the original project file to "upgrade" it to the new XNA 4.0 Framework
namespace AlreVan.GameCommon
{
    /*
     * Key Value Store is a component that loads/saves a dictionary of strings to disk.  
     * The caller needs to be educated enough (or rather, the caller needs to call other functions inside this class) to set and Save the dictionary.
     * Some suggested keys would be last_gamercard_check
     */
    public class PersistentKeyValueStore : Microsoft.Xna.Framework.GameComponent
    {
        private static String FILENAME = "keyValueStore_2.dat";
        private const String KEY_VALUE_DELIM = "=%=KEY=%=";
        private const String PAIR_DELIM = "%=%PAIR%=%";

        private String _sanitizedFileName;
        private String FileName
        {
            get
            {
                if (_sanitizedFileName == null)
                {
                    // Each invalid path character is replaced with '_', once, and the result is
                    // cached.
                    _sanitizedFileName = FILENAME;
                    foreach (char _c in Path.GetInvalidPathChars())
                    {
                        _sanitizedFileName = _sanitizedFileName.Replace(_c, '_');
                    }
                }
                return _sanitizedFileName;
            }
        }
        Dictionary<String, String> _keyValueStore;

        bool _isLoaded = false;
        /// <summary>
        /// Each instance opens the user store for the application when it is constructed.
        /// </summary>
        IsolatedStorageFile _isoFile = IsolatedStorageFile.GetUserStoreForApplication();
        public PersistentKeyValueStore(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            Load();
            base.Initialize();
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /**
         * If you use GetSingleton here, it will handle the creation logic for the singleton PersistentKeyValueStore if it doesn't exist.
         */
        private static PersistentKeyValueStore TheSingleton { get; set; }


        public static PersistentKeyValueStore CreateSingleton(Microsoft.Xna.Framework.Game game)
        {
            TheSingleton = new PersistentKeyValueStore(game);
            return GetSingleton();
        }

        public static PersistentKeyValueStore GetSingleton()
        {
            if (TheSingleton == null)
            {
                // A store made here has a null game.
                Logger.log(LogLevel.WARNING, "The PersistentKeyValueStore singleton had to be created with a NULL game. This should not need to happen because the main Game should create a PersistentKeyValueStore before anything else calls GetSingleton().");
                CreateSingleton(null);
            }
            return TheSingleton;
        }

        //SERIALIZATION / DESERIALIZATION STUFF
        public void Save()
        {
            try
            {
                using (var writeFile = _isoFile.CreateFile(FileName))
                {
                    using (var sw = new StreamWriter(writeFile))
                    {
                        sw.Write(DictionaryToString(_keyValueStore));
                    }
                }
            }
            catch (Exception _e)
            {
                Logger.log(LogLevel.ERROR, "There was a problem while saving the PersistentKeyValueStore." + _e.Message);
                // Removing the file means the next Load finds nothing and starts with an empty
                // store.
                _isoFile.DeleteFile(FileName);
            }
        }

        public void Load()
        {
            // If reading fails, the store starts empty, as with no file.
            _keyValueStore = null;
            if (_isoFile.FileExists(FileName))
            {
                try
                { 
                using (var readFile = _isoFile.OpenFile(FileName, FileMode.Open))
                    {
                        using (var sr = new StreamReader(readFile))
                        {
                            _keyValueStore = StringToDictionaryStringString(sr.ReadToEnd());
                        }
                    }
                }
                catch (Exception _e)
                {
                    Logger.log(LogLevel.ERROR, "There was a problem while loading the PersistentKeyValueStore." + _e.Message);
                    // This catch also covers parse failures, so a duplicate key in the file leaves
                    // the whole store empty.
                    _keyValueStore = new Dictionary<String, String>();
                }
            }
            else
            {
                _keyValueStore = new Dictionary<String, String>();
            }
        }

        public static String DictionaryToString(Dictionary<String, String> dict)
        {
            StringBuilder sb = new StringBuilder();
            // {"a":"1","b":"2"} gives "a=%=KEY=%=1%=%PAIR%=%b=%=KEY=%=2", in the dictionary's
            // enumeration order; an empty dictionary gives "".
            foreach (var entry in dict)
            {
                if (sb.Length > 0)
                {
                    sb.Append(PAIR_DELIM);
                }
                sb.Append(entry.Key).Append(KEY_VALUE_DELIM).Append(entry.Value);
            }
            return sb.ToString();
        }

        private static Dictionary<String, String> StringToDictionaryStringString(String serializedString)
        {
            Dictionary<String, String> result = new Dictionary<String, String>();
            String[] pairs = Regex.Split(serializedString, PAIR_DELIM);
            foreach (var pair in pairs)
            {
                var keyAndValue = Regex.Split(pair, KEY_VALUE_DELIM);
                // Pieces that do not split into exactly two parts are dropped, such as the single
                // empty piece from an empty file or a value holding KEY_VALUE_DELIM.
                if (keyAndValue.Length == 2)
                {
                    // Add throws on a repeated key; Load catches that.
                    result.Add(keyAndValue[0], keyAndValue[1]);
                }
            }
            return result;
        }

        private void EnsureDataIsLoaded()
        {
            if (!_isLoaded)
                Load();
        }

        public bool ContainsKey(String keyName)
        {
            EnsureDataIsLoaded();
            return _keyValueStore.ContainsKey(keyName);
        }

        public String Get(String keyName)
        {
            EnsureDataIsLoaded();
            // An absent key yields null.
            String result = null;
            if (ContainsKey(keyName))
                result = _keyValueStore[keyName];
            return result;
        }

        public bool GetBool(String keyName, bool defaultValue)
        {
            // Reads through the singleton rather than this instance; a missing key gives the
            // default, otherwise any non-zero integer is true ("1" and "0" come from the bool
            // Set), and a non-integer value makes int.Parse throw.
            String strValue = GetSingleton().Get(keyName);
            return (strValue == null) ? defaultValue : (int.Parse(strValue) != 0);
        }

        public void Set(String keyName, String strValue)
        {
            EnsureDataIsLoaded();
            _keyValueStore[keyName] = strValue;
            // Each call rewrites the entire file.
            Save();
        }

        public void Set(String keyName, bool boolValue)
        {
            Set(keyName, ((boolValue) ? "1" : "0"));
        }

    }
}
