/*
 * UI rating star that reports its own index through four serialized UnityEvents: pointer down,
 * enter, exit and up. The rating logic is left to whatever listens. A caller sets the star's look
 * with Activate or Deactivate, passing the sprite and colour. Activate plays a short scale pop
 * only when the star goes from inactive to active with animate set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HyperCasual.Store.Rate
{
    public class RateStar : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler, IPointerExitHandler
    {
        [Serializable]
        public class RateStarEvent : UnityEvent<int>
        {
        }

        [SerializeField] private Image sprite;
        /// <summary>
        /// Sent with every pointer event so one listener can tell the stars apart.
        /// </summary>
        [SerializeField] private int index;

        /// <summary>
        /// Hides Component.transform; cached in Awake and used by the scale animation.
        /// </summary>
        private Transform transform;
        private bool isActive;

        [SerializeField] private RateStarEvent onPointerDown = new RateStarEvent();
        [SerializeField] private RateStarEvent onPointerEnter = new RateStarEvent();
        [SerializeField] private RateStarEvent onPointerExit = new RateStarEvent();
        [SerializeField] private RateStarEvent onPointerUp = new RateStarEvent();

        private void Awake()
        {
            transform = base.transform;
        }

        public void Activate(Sprite sprite, Color color, bool animate = true)
        {
            SetSprite(sprite, color);

            // An already active star, or a call with animate false, only updates the flag, so
            // repeated Activate calls don't restart the pop.
            if (isActive || !animate)
            {
                isActive = true;
                return;
            }

            // With rate = t / 0.5, scale = 1 + 0.1·(1 − rate)². Rate 0 gives 1.1, rate 0.5 gives
            // 1.025 and rate 1 gives 1. The completion callback then sets the scale to exactly 1.
            this.DoOnEveryUpdate(0.5f, (float t) => {
                var rate = t / 0.5f;
                transform.localScale = Vector3.one * (1f + (1.1f - 1f) * (1f - rate) * (1f - rate));
            }, () => {
                transform.localScale = Vector3.one;
            });

            isActive = true;
        }

        public void Deactivate(Sprite sprite, Color color)
        {
            SetSprite(sprite, color);
            // No animation on deactivation; only the look and the flag change.
            isActive = false;
        }

        private void SetSprite(Sprite sprite, Color color)
        {
            this.sprite.sprite = sprite;
            this.sprite.color = color;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onPointerDown.Invoke(index);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter.Invoke(index);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit.Invoke(index);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onPointerUp.Invoke(index);
        }
    }
}
