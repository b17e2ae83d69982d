using System;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// A skin's unlock condition: a count the game keeps in PlayerPrefs reaching Target.
    /// </summary>
    [Serializable]
    public class Achievement
    {
        /// <summary>
        /// The PlayerPrefs int the game counts, for example "killEnemy" or "winTime".
        /// </summary>
        public string Key;
        public int Target;
        /// <summary>
        /// The unlock text; {0} is Target. For example "Win {0} times".
        /// </summary>
        public string Description;

        /// <summary>
        /// The count so far, at most Target.
        /// </summary>
        private int Count
        {
            get { return Math.Min(PlayerPrefs.GetInt(Key, 0), Target); }
        }

        /// <summary>
        /// From 0 to 1; 1 once the count reaches Target.
        /// </summary>
        public float GetRatio()
        {
            return (Target <= 0) ? 1f : (float)Count / Target;
        }

        /// <summary>
        /// For example "3/10".
        /// </summary>
        public string GetRatioText()
        {
            return string.Format("{0}/{1}", Count, Target);
        }
    }
}
