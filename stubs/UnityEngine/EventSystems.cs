// Stand-in for Unity's UnityEngine.EventSystems pointer handler interfaces and PointerEventData.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData()
        {
            useDragThreshold = true;
        }

        /// <summary>Current pointer position in screen space.</summary>
        public Vector2 position { get; set; }

        /// <summary>Pointer movement since the last event.</summary>
        public Vector2 delta { get; set; }

        /// <summary>Where the pointer went down.</summary>
        public Vector2 pressPosition { get; set; }

        /// <summary>When false, dragging starts on the first move.</summary>
        public bool useDragThreshold { get; set; }
    }
}
