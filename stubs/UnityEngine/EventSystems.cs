// Stand-in of the Unity engine: UnityEngine.EventSystems (pointer event data and handler interfaces).
// EngineLoop's click/down/up/drag commands deliver these events, as Unity's EventSystem does.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds only position and three objects and needs no EventSystem to construct, unlike Unity's,
    /// which has many more members.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
