// Stand-in for UnityEngine.EventSystems: the pointer event data and the handler interfaces that
// scripts implement; the host sends the events (EngineHost.Drag).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        internal PointerEventData() { }
        /// <summary>Pointer movement since the last event, in pixels.</summary>
        public Vector2 delta { get; set; }
    }
}
