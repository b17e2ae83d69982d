using System;
using System.Globalization;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// Facts about the player kept across runs.
    /// </summary>
    public class UserDataManager
    {
        private const string InstallDateKey = "UserDataManager.InstallDate";

        private static UserDataManager instance;

        public static UserDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserDataManager();
                }
                return instance;
            }
        }

        private DateTime installDate;

        /// <summary>
        /// The first run is the first time this is made: its time (UTC ticks) is saved in
        /// PlayerPrefs and read back on later runs.
        /// </summary>
        private UserDataManager()
        {
            var saved = PlayerPrefs.GetString(InstallDateKey, string.Empty);
            if (string.IsNullOrEmpty(saved))
            {
                installDate = DateTime.UtcNow;
                PlayerPrefs.SetString(InstallDateKey, installDate.Ticks.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
            }
            else
            {
                installDate = new DateTime(long.Parse(saved, CultureInfo.InvariantCulture), DateTimeKind.Utc);
            }
        }

        public TimeSpan GetTimeSpanFromInstall()
        {
            return DateTime.UtcNow - installDate;
        }
    }
}
