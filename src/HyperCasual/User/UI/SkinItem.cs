/*
 * Draws one skin thumbnail in the selector grid and reports clicks and long presses to
 * SkinSelector. Refresh recomputes everything from the Skin: sprite, tint by availability, and the
 * selected and new markers. This lets the selector call it on every item after the selection
 * changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI
{
    public class SkinItem : MonoBehaviour
    {
        [SerializeField]
        private Button thumbnail;
        [SerializeField]
        private GameObject selectedMark;
        [SerializeField]
        private GameObject newMark;

        [NonSerialized]
        private Skin skin;

        public void SetSkin(Skin skin)
        {
            this.skin = skin;
            this.Refresh();
        }

        public void Refresh()
        {
            thumbnail.interactable = true;
            var  available   = SkinSelector.Instance.AvailableColor;
            var  unavailable = SkinSelector.Instance.UnavailableColor;

            thumbnail.image.sprite = skin.Thumbnail;
            var colors = thumbnail.colors;
            var fadeDuration = colors.fadeDuration;
            // Fade is zero while the new colours are assigned, so the tint jumps to its new state
            // instead of cross-fading. The original duration is restored afterwards for ordinary
            // hover and press transitions.
            colors.fadeDuration = 0;

            if (skin.IsAvailable()) {
                colors.normalColor = available;
                // A 90/10 blend toward the unavailable colour; with the defaults white and black
                // this gives grey 0.9 with alpha 1.
                colors.pressedColor = available * 0.9f + unavailable * 0.1f;
            } else {
                colors.normalColor = unavailable;
                // Unavailable skins get no press feedback.
                colors.pressedColor = unavailable;
            }
            // Highlight matches normal, so hovering does not change the look.
            colors.highlightedColor = colors.normalColor;

            thumbnail.colors = colors;
            // Re-read after assignment so the second assignment differs only in fadeDuration.
            colors = thumbnail.colors;
            colors.fadeDuration = fadeDuration;

            thumbnail.colors = colors;

            selectedMark.SetActive(skin.IsSelected);
            newMark.SetActive(skin.IsNew());
        }

        public void OnClickButton()
        {
            SkinSelector.Instance.OnClickSkin(skin);
        }

        public void OnLongPressButton()
        {
            SkinSelector.Instance.OnLongPressSkin(skin);
        }
    }
}
