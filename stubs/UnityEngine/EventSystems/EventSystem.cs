// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, the pointer handler interfaces, PointerEventData and
// EventSystem. Nothing raycasts: the host sends pointer events by calling the handler methods.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    /// <summary>The live event system: current is the first enabled one.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            EngineHost.OnReset += systems.Clear;
        }

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        public int pixelDragThreshold { get; set; } = 10;

        protected override void OnEnable() => systems.Add(this);

        protected override void OnDisable() => systems.Remove(this);
    }

    public class StandaloneInputModule : UIBehaviour
    {
    }
}
