using System;
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.User
{
    /// <summary>
    /// The skins for one part of the character; one of them is selected.
    /// </summary>
    [Serializable]
    public class SkinGroup
    {
        public string Part;
        public List<Skin> Skins = new List<Skin>();

        /// <summary>
        /// The share of unlocked skins, from 0 to 1.
        /// </summary>
        public float GetAvailableRatio()
        {
            return (Skins.Count == 0) ? 0f : (float)Skins.Count(skin => skin.IsAvailable()) / Skins.Count;
        }

        /// <summary>
        /// For example "2/5": unlocked skins of all.
        /// </summary>
        public string GetAvailableRatioText()
        {
            return string.Format("{0}/{1}", Skins.Count(skin => skin.IsAvailable()), Skins.Count);
        }
    }
}
