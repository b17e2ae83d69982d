using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace HyperCasual.UI
{
    /// <summary>
    /// A press held for duration seconds raises onLongPress; a shorter press raises nothing, so a tap
    /// stays a click.
    /// </summary>
    public class LongPressTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private float duration = 0.5f;
        [SerializeField]
        private UnityEvent onLongPress = new UnityEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
            Invoke(nameof(LongPress), duration);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            CancelInvoke(nameof(LongPress));
        }

        private void LongPress()
        {
            onLongPress.Invoke();
        }
    }
}
