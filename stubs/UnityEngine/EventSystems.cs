// Stand-in for the engine's UnityEngine.EventSystems, not the engine: Engine sends the drag events that the host asks for.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : Behaviour
    {
        /// <summary>The EventSystem of the open scene, if it has an active one.</summary>
        public static EventSystem current => Object.FindFirstObjectByType<EventSystem>();

        /// <summary>True while the host has the pointer on an active UI object.</summary>
        public bool IsPointerOverGameObject() => Engine.ActivePointerOver != null;
    }

    public enum EventTriggerType { BeginDrag, Drag, EndDrag }

    /// <summary>Calls its entries by the event's ID.</summary>
    public class EventTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Run(EventTriggerType id, BaseEventData data) { foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(data); }
        public void OnBeginDrag(PointerEventData eventData) => Run(EventTriggerType.BeginDrag, eventData);
        public void OnDrag(PointerEventData eventData) => Run(EventTriggerType.Drag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Run(EventTriggerType.EndDrag, eventData);
    }
}
