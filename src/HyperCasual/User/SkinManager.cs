using System.Collections.Generic;
using HyperCasual.Storages;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// The skin shop's settings asset (Resources/Settings/SkinManager): the skin groups and the
    /// skin selected in each. The selection is kept in the "UserSkinSelection" store, so it lasts
    /// across runs.
    /// </summary>
    public class SkinManager : SettingsObject<SkinManager>, IInitializable
    {
        [SerializeField]
        private List<SkinGroup> skinGroups = new List<SkinGroup>();

        [System.NonSerialized]
        private KeyValueStore store;

        bool IInitializable.IsInitialized { get { return IsInitialized; } }

        /// <summary>
        /// Marks each group's saved selection; with none saved, the group's first skin.
        /// </summary>
        public void Init()
        {
            if (IsInitialized) return;
            IsInitialized = true;

            store = KeyValueStore.Get("UserSkinSelection");
            foreach (var group in skinGroups)
            {
                var selected = store.Get<string>(group.Part);
                foreach (var skin in group.Skins)
                {
                    skin.IsSelected = (selected == null) ? (skin == group.Skins[0]) : (skin.Name == selected);
                    skin.WasSelected = store.GetBool(WasSelectedKey(group, skin));
                }
            }
        }

        public List<SkinGroup> GetSkinGroups()
        {
            return skinGroups;
        }

        /// <summary>
        /// Makes the skin its group's selected one and saves that.
        /// </summary>
        public void SelectSkin(Skin skin)
        {
            var group = skinGroups.Find(g => g.Skins.Contains(skin));
            foreach (var s in group.Skins)
            {
                s.IsSelected = (s == skin);
            }
            skin.WasSelected = true;

            store.Set(group.Part, skin.Name);
            store.Set(WasSelectedKey(group, skin), true);
            store.Save();
        }

        private static string WasSelectedKey(SkinGroup group, Skin skin)
        {
            // For example "Hat/Crown".
            return group.Part + "/" + skin.Name;
        }
    }
}
