// A stand-in for the Unity engine's event system (UnityEngine.EventSystems): the current EventSystem,
// EventTrigger with its PointerEnter entries, and the event data handed to them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public enum EventTriggerType { PointerEnter }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        internal override void Added() => current = this;
        private void OnDestroy() { if (current == this) current = null; }
        /// <summary>The stand-in has no keyboard navigation or submit, so no selection is kept.</summary>
        public void SetSelectedGameObject(GameObject selection) { }
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new();
        }
        public List<Entry> triggers { get; } = new();

        internal void Raise(EventTriggerType type, BaseEventData data)
        {
            foreach (Entry entry in triggers.ToArray()) if (entry.eventID == type) entry.callback.Invoke(data);
        }
    }
}
