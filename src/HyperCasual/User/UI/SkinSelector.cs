/*
 * Builds the skin selection screen. Init fetches the skin groups, creates one SkinGroupItem tab
 * per group and fills the grid with the first group's skins. Clicking a tab rebuilds the grid for
 * that group, scrolls to the selected skin and updates the gauge. Clicking a skin either selects
 * it through the skin manager and refreshes every SkinItem, or opens the dialog when the skin is
 * unavailable. Items call back through the singleton Instance, and currentSkinGroup must be
 * cleared before a rebuild of the same group can happen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual.UI; 

namespace HyperCasual.User.UI
{
    public class SkinSelector : SingletonMonoBehaviour<SkinSelector>
    {
        [Header("Skin Groups")]
        [SerializeField]
        private RectTransform skinGroupsContent;
        [SerializeField]
        private GameObject skinGroupItemprefab;
        [Header("Skins")]
        [SerializeField]
        private RectTransform skinsContent;
        [SerializeField]
        private GameObject skinItemPrefab;
        [SerializeField]
        private ScrollRect scroll;
        [SerializeField]
        private Gauge skinsGauge;
        [Header("Dialog")]
        [SerializeField]
        private SkinSelectorDialog dialog;
        [SerializeField]
        private Text achievementText;

        /// <summary>
        /// These lists stay null until Init runs with at least one group; OnClickSkin walks
        /// skinItems, so it depends on Init having filled it.
        /// </summary>
        private List<SkinGroup> skinGroups;
        private SkinGroup currentSkinGroup;
        private List<SkinGroupItem> skinGroupItems;
        private List<SkinItem> skinItems;

        [SerializeField]
        private Color selectedColor = Color.green;
        public Color SelectedColor
        {
            get { return selectedColor; }
        }

        [SerializeField]
        private Color unselectedColor = Color.white;
        public Color UnselectedColor
        {
            get { return unselectedColor; }
        }

        [SerializeField]
        private Color availableColor = Color.white;
        public Color AvailableColor
        {
            get { return availableColor; }
        }

        [SerializeField]
        private Color unavailableColor = Color.black;
        public Color UnavailableColor
        {
            get { return unavailableColor; }
        }

        [Header("Event System")]
        [SerializeField]
        private int dragThreshold = 15;

        protected override void AwakeValidly()
        {
            InputUtility.CreateEventSystem(dragThreshold);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            Init();
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Init()
        {
            if(dialog) {
                dialog.Hide();
            }

            // SkinManager here resolves to the one in HyperCasual.User, not the global class,
            // because names in enclosing namespaces are found first.
            skinGroups = SkinManager.Instance.GetSkinGroups();
            if (skinGroups.Count == 0)
            {
                // With no groups the method stops before touching existing items, so tabs and
                // skins from an earlier Init stay on screen.
                return;
            }

            // Cleared so the equality check in CreateSkinItems cannot skip building the first
            // group.
            currentSkinGroup = null;
            CreateSkinGroupItems();
            CreateSkinItems(skinGroups[0]);
        }

        public void DestroyItems()
        {
            currentSkinGroup = null;
            DestroyAllChildren(skinGroupsContent);
            DestroyAllChildren(skinsContent);
        }

        private void CreateSkinGroupItems()
        {
            DestroyAllChildren(skinGroupsContent);
            skinGroupItems = new List<SkinGroupItem>();

            foreach (var skinGroup in skinGroups)
            {
                var skinGroupObject = Instantiate(skinGroupItemprefab);
                var skinGroupItem = skinGroupObject.GetComponent<SkinGroupItem>();
                skinGroupItem.SetSkinGroup(skinGroup);
                skinGroupItem.transform.SetParent(skinGroupsContent, false);
                skinGroupItems.Add(skinGroupItem);
            }
        }

        private void CreateSkinItems(SkinGroup group)
        {
            // Clicking the tab already shown leaves the grid and scroll position as they are.
            if(currentSkinGroup == group)
            {
                return;
            }

            currentSkinGroup = group;
            foreach (var skinGroupItem in skinGroupItems)
            {
                skinGroupItem.SetSelected(skinGroupItem.SkinGroup == currentSkinGroup);
            }

            // Destroyed items disappear only at the end of the frame, so for that frame they sit
            // beside the new ones under skinsContent.
            DestroyAllChildren(skinsContent);
            skinItems = new List<SkinItem>();
            // If several skins report IsSelected, the last one in the list wins.
            Skin currentSkin = null;
            foreach (var skin in group.Skins)
            {
                var skinObject = Instantiate(skinItemPrefab);
                var skinItem = skinObject.GetComponent<SkinItem>();
                skinItem.SetSkin(skin);
                skinItem.transform.SetParent(skinsContent, false);
                skinItems.Add(skinItem);
                
                if (skin.IsSelected)
                {
                    currentSkin = skin;
                }
            }

            // The count check avoids dividing by zero for one-skin groups; with no selected skin
            // the scroll position is left alone.
            if (scroll != null && currentSkin != null && group.Skins.Count > 1)
            {
                var currentSkinIndex = group.Skins.IndexOf(currentSkin);
                
                // For example, index 2 of 5 skins gives 2 / 4 = 0.5.
                var normalizedValue = (float)currentSkinIndex / (group.Skins.Count - 1);
                Vector2 normalizedPosition;
                if (scroll.horizontal)
                {
                    normalizedPosition = new Vector2(normalizedValue, 0f);
                }
                else
                {
                    // Vertical scroll rects put 1 at the top, so the value is inverted: index 0
                    // gives 1 (top) and the last index gives 0 (bottom).
                    normalizedPosition = new Vector2(0f, 1f - normalizedValue);
                }
                scroll.normalizedPosition = normalizedPosition;
            }

            if (skinsGauge != null)
            {
                skinsGauge.SetRatio(group.GetAvailableRatio());
                skinsGauge.SetLabel(group.GetAvailableRatioText());
            }
        }

        private void DestroyAllChildren(Transform parent)
        {
            var childCount = parent.childCount;
            // Counts down from the last child; Destroy takes effect after the frame, so childCount
            // and the indices stay valid for the whole loop.
            for (var i = childCount - 1; i >= 0; i--)
            {
                var child = parent.GetChild(i);
                Destroy(child.gameObject);
            }
        }

        public void OnClickReturnButton()
        {
            Hide();
        }

        public void OnClickSkinGroup(SkinGroup group)
        {
            CreateSkinItems(group);
        }

        public void OnClickSkin(Skin skin)
        {
            if(skin.IsAvailable())
            {
                SkinManager.Instance.SelectSkin(skin);
                // Every item is refreshed because the previously chosen skin's selected mark must
                // also be turned off.
                foreach (var skinItem in skinItems)
                {
                    skinItem.Refresh();
                }
            } else {
                if(dialog) {
                    dialog.Show(skin);
                }
            }

            // The achievement text updates whether or not the skin was selected.
            if(achievementText) {
                achievementText.text = skin.GetAchievementText();
            }
        }

        public void OnLongPressSkin(Skin skin)
        {
            if (dialog)
            {
                dialog.Show(skin);
            }
        }
    }
}
