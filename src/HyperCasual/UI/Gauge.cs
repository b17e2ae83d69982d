using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.UI
{
    /// <summary>
    /// A progress bar: a filled image and a text label.
    /// </summary>
    public class Gauge : MonoBehaviour
    {
        [SerializeField]
        private Image fill;
        [SerializeField]
        private Text label;

        /// <summary>
        /// 0 is empty, 1 is full.
        /// </summary>
        public void SetRatio(float ratio)
        {
            fill.fillAmount = ratio;
        }

        public void SetLabel(string text)
        {
            label.text = text;
        }
    }
}
