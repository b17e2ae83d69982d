using UnityEngine;
using UnityEngine.EventSystems;

namespace HyperCasual
{
    public static class InputUtility
    {
        /// <summary>
        /// Makes an EventSystem when the scene has none, so UI receives pointer input. A negative
        /// dragThreshold keeps the default; an existing EventSystem is left as it is.
        /// </summary>
        public static void CreateEventSystem(int dragThreshold)
        {
            if (Object.FindObjectOfType<EventSystem>() != null)
            {
                return;
            }

            var eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
            eventSystem.gameObject.AddComponent<StandaloneInputModule>();
            if (dragThreshold >= 0)
            {
                eventSystem.pixelDragThreshold = dragThreshold;
            }
        }
    }
}
