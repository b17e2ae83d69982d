using UnityEngine;

namespace HyperCasual
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// The width of the rect as laid out.
        /// </summary>
        public static float GetWidth(this RectTransform rectTransform)
        {
            return rectTransform.rect.width;
        }

        /// <summary>
        /// The height of the rect as laid out.
        /// </summary>
        public static float GetHeight(this RectTransform rectTransform)
        {
            return rectTransform.rect.height;
        }
    }
}
