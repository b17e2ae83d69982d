using System;
using UnityEngine;

namespace HyperCasual.User
{
    [Serializable]
    public class Skin
    {
        /// <summary>
        /// Names the skin in the saved selection, so it is unique in its group.
        /// </summary>
        public string Name;
        public Sprite Thumbnail;
        [SerializeField]
        private Achievement achievement;

        /// <summary>
        /// Set by SkinManager: whether this is its group's selected skin.
        /// </summary>
        public bool IsSelected { get; internal set; }

        /// <summary>
        /// Set by SkinManager: whether this skin was ever selected.
        /// </summary>
        internal bool WasSelected { get; set; }

        /// <summary>
        /// Null when the skin is free. An asset gives every serialized class an instance, so an
        /// achievement without a counter key counts as none.
        /// </summary>
        public Achievement Achievement
        {
            get { return (achievement == null || string.IsNullOrEmpty(achievement.Key)) ? null : achievement; }
        }

        public bool IsAvailable()
        {
            return Achievement == null || Achievement.GetRatio() >= 1f;
        }

        /// <summary>
        /// Unlocked by its achievement and not selected yet.
        /// </summary>
        public bool IsNew()
        {
            return Achievement != null && IsAvailable() && !WasSelected;
        }

        public string GetAchievementText()
        {
            return (Achievement == null) ? "Free" : string.Format(Achievement.Description, Achievement.Target);
        }
    }
}
