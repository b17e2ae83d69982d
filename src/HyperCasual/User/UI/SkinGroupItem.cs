/*
 * One tab button per skin group. It shows the group's Part as its label, tints itself with the
 * selector's selected or unselected colour, and forwards clicks to the SkinSelector singleton,
 * which rebuilds the skin list for that group.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI
{
    public class SkinGroupItem : MonoBehaviour
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Text label;

        [NonSerialized]
        private SkinGroup group;
        public SkinGroup SkinGroup
        {
            get { return group; }
        }

        public void SetSkinGroup(SkinGroup group)
        {
            this.group = group;
            label.text = group.Part;
        }

        public void SetSelected(bool selected)
        {
            // The colours are read from SkinSelector.Instance on every call, so the selector must
            // exist by then.
            button.image.color = (selected) ?
                SkinSelector.Instance.SelectedColor :
                SkinSelector.Instance.UnselectedColor;
        }

        public void OnClickButton()
        {
            SkinSelector.Instance.OnClickSkinGroup(group);
        }
    }
}
