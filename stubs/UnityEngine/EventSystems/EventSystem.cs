// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, the pointer handler interfaces, PointerEventData and
// EventSystem. Nothing raycasts: the host sends pointer events by calling the handler methods (with null event data).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class PointerEventData { }

    /// <summary>Holds its settings; pointer events come from the host.</summary>
    public class EventSystem : UIBehaviour
    {
        public int pixelDragThreshold { get; set; } = 10;
    }

    public class StandaloneInputModule : UIBehaviour
    {
    }
}
