/*
 * Pops up details for one skin: its thumbnail, its achievement text and, when the skin has an
 * Achievement, a gauge with that achievement's ratio and text. SkinSelector opens it on long
 * presses and on clicks on unavailable skins, and hides it in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual.UI;

namespace HyperCasual.User.UI
{
    public class SkinSelectorDialog : MonoBehaviour 
    {
        [SerializeField]
        private Image thumbnail;
        [SerializeField]
        private Text label;
        [SerializeField]
        private Gauge gauge;

        public void Show(Skin skin)
        {
            gameObject.SetActive(true);
            thumbnail.sprite = skin.Thumbnail;
            label.text = skin.GetAchievementText();

            if (skin.Achievement != null)
            {
                gauge.gameObject.SetActive(true);
                gauge.SetRatio(skin.Achievement.GetRatio());
                gauge.SetLabel(skin.Achievement.GetRatioText());
            }
            else
            {
                // Hidden rather than left showing the previous skin's progress.
                gauge.gameObject.SetActive(false);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
