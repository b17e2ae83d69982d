/*
 * Stores a duration as one serialized double of seconds and converts it to TimeSpan, float seconds
 * or text on demand; factories build it from seconds or hours.
 */
using System;
using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A TimeSpan that Unity can serialize, kept as total seconds.
    /// </summary>
    [Serializable]
    public class UnityTimeSpan
    {
        [SerializeField]
        private double totalSeconds;

        public static UnityTimeSpan OneYear
        {
            // 365 * 24 = 8760 hours, so 31,536,000 seconds; leap days are not counted.
            get { return CreateFromTotalHours(365 * 24); }
        }

        public static UnityTimeSpan CreateFromTotalSeconds(double seconds)
        {
            return new UnityTimeSpan { totalSeconds = seconds };
        }

        public static UnityTimeSpan CreateFromTotalHours(double hours)
        {
            return CreateFromTotalSeconds(hours * 3600);
        }

        public TimeSpan ToTimeSpan()
        {
            return TimeSpan.FromSeconds(totalSeconds);
        }

        public float ToTotalSeconds()
        {
            // Narrowed to float, so spans past 16,777,216 seconds can no longer hold every whole
            // second.
            return (float)totalSeconds;
        }

        /// <summary>
        /// As TimeSpan writes it, for example "12:00:00".
        /// </summary>
        public override string ToString()
        {
            return ToTimeSpan().ToString();
        }
    }
}
