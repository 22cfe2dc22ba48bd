/*
 * Shared constants and small state holders used by UserManager: currency codes, statistic names,
 * saved data keys, the three load flags and the pending save flags.
 */
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

    /// <summary>
    /// These codes match the string literals UserManager uses when reading and changing balances.
    /// </summary>
    public class VirtualCurrency
    {
        public const string GEM = "GM";
        public const string Coin = "CO";
    }

    public class UserInitializer
    {
        public bool loadedCurrency;
        public bool loadedStats;
        public bool loadedData;

        public UserInitializer()
        {
            loadedCurrency = false;
            loadedData = false;
            loadedStats = false;
        }

        /// <summary>
        /// True only once currency, stats and player data have each reported a successful load.
        /// </summary>
        public bool allLoaded()
        {
            return loadedCurrency && loadedStats && loadedData;
        }
    }

    #region PlayerStat
            public class StatType
            {
                public const string XP = "XP";
                public const string KILL = "KillCount";
                public const string DEATH = "DeathCount";
        }
    #endregion

    public class userDataType
    {
        public const string Stats = "UserStatData";
        public const string Weapon = "UserWeaponData";
        public const string Character = "UserCharacterData";
    }

/// <summary>
/// Sections pending for the next UpdateUserData call; they are cleared when its request is sent.
/// </summary>
public class dataSave
{
    public bool Stats = false;
    public bool weapon = false;
    public bool character = false;
}

/// <summary>
/// Serialized by getStatsData, with Level derived from XP at save time.
/// </summary>
public class PlayerStatData
{
    public int Level;
    public int XP;

    public int KillCount;
    public int DeathCount;
}
