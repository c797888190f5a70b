/*
 * Holds the options for one Hive match and carries them between the local menus and an online
 * session. The parameterless constructor seeds a fresh Random and fills in defaults from the
 * persistent store. The network constructor reads the same fields back from session properties in
 * the layout that ToNetworkSessionProperties writes, so both methods must agree on slot order.
 */
using System;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Net;

namespace AlreVan.BoardGames.Hive
{
    public class HiveGameSettings : IGameSettings
    {
        public const string SETTING_TOURNAMENTRULES_KEY = "TournamentRulesOnDefault";
        public const string SETTING_PILLBUGENABLED_KEY = "PillbugEnabledDefault";

        /// <summary>
        /// Slot 0 is written separately in ToNetworkSessionProperties, so Hive values start at
        /// index 1, from Colors at 1 through PillbugEnabled at 6.
        /// </summary>
        private const int PROP_OFFSET = 1;   // Number of props used by classes inheriting IGameSettings

        public HiveSetting_Colors Colors;
        public HiveSetting_WhoGoesFirst WhoGoesFirst;
        public HiveSetting_AiDifficulty AiDifficulty;
        public bool TournamentRules;
        public int RandGenSeed;
        public bool PillbugEnabled;
        public bool MosquitoEnabled;
        public bool LadybugEnabled;

        Random _rand;

        public HiveGameSettings()
        {
            _rand = new Random();

            RestoreDefaults();
        }

        public HiveGameSettings(NetworkSessionProperties networkSessionProperties)
        {
            LoadFromNetworkSessionProperties(networkSessionProperties);
        }

        #region IGameSettings

        public void RestoreDefaults()
        {
            Colors = HiveSetting_Colors.Random;
            WhoGoesFirst = HiveSetting_WhoGoesFirst.Random;
            AiDifficulty = HiveSetting_AiDifficulty.Medium;
            // A new seed is drawn on every reset and is sent in slot 5.
            RandGenSeed = _rand.Next();

            PersistentKeyValueStore store = PersistentKeyValueStore.GetSingleton();
            TournamentRules = store.GetBool(HiveGameSettings.SETTING_TOURNAMENTRULES_KEY, false);
            // Pillbug starts on only when it is unlocked; the stored preference, which is true
            // when absent, can then turn it off.
            PillbugEnabled = Pillbug.IsUnlocked && store.GetBool(HiveGameSettings.SETTING_PILLBUGENABLED_KEY, true);
            LadybugEnabled = false;
            MosquitoEnabled = false;
        }

        public NetworkSessionProperties ToNetworkSessionProperties()
        {
            NetworkSessionProperties networkSessionProperties = new NetworkSessionProperties();

            networkSessionProperties[0] = 2;
            networkSessionProperties[PROP_OFFSET + 0] = (int)Colors;
            networkSessionProperties[PROP_OFFSET + 1] = (int)WhoGoesFirst;
            networkSessionProperties[PROP_OFFSET + 2] = (int)AiDifficulty;
            networkSessionProperties[PROP_OFFSET + 3] = TournamentRules ? 1 : 0;
            networkSessionProperties[PROP_OFFSET + 4] = RandGenSeed;
            // MosquitoEnabled and LadybugEnabled are not written, so a copy loaded from these
            // properties keeps them false.
            networkSessionProperties[PROP_OFFSET + 5] = PillbugEnabled ? 1 : 0;

            return networkSessionProperties;
        }

        public void LoadFromNetworkSessionProperties(NetworkSessionProperties networkSessionProperties)
        {
            Colors = (HiveSetting_Colors)networkSessionProperties[PROP_OFFSET + 0];
            WhoGoesFirst = (HiveSetting_WhoGoesFirst)networkSessionProperties[PROP_OFFSET + 1];
            AiDifficulty = (HiveSetting_AiDifficulty)networkSessionProperties[PROP_OFFSET + 2];
            // The indexer yields a nullable int, so an unset slot counts as true here because null
            // != 0 already holds. For example, a missing slot 4 gives TournamentRules true.
            TournamentRules = networkSessionProperties[PROP_OFFSET + 3] != 0 || networkSessionProperties[PROP_OFFSET + 3] == null;
            RandGenSeed = (int)networkSessionProperties[PROP_OFFSET + 4];

            PillbugEnabled = networkSessionProperties[PROP_OFFSET + 5] != 0 || networkSessionProperties[PROP_OFFSET + 5] == null;
        }

        #endregion
    }
}
