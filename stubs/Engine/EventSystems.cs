// Stand-in for Unity's UnityEngine.EventSystems EventTrigger and event data (headless: the host calls the pointer methods).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5 }

    public class EventSystem : MonoBehaviour { }

    public class BaseEventData
    {
        /// <summary>
        /// The argument is dropped in this stub; Unity's BaseEventData keeps it for
        /// currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        // Settable from scene files: each adds an entry for that event.
        public TriggerEvent PointerDown { set { Add(EventTriggerType.PointerDown, value); } }
        public TriggerEvent PointerUp { set { Add(EventTriggerType.PointerUp, value); } }
        public TriggerEvent PointerClick { set { Add(EventTriggerType.PointerClick, value); } }
        public TriggerEvent Drag { set { Add(EventTriggerType.Drag, value); } }

        void Add(EventTriggerType id, TriggerEvent callback)
        {
            triggers.Add(new Entry { eventID = id, callback = callback });
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            for (int i = 0; i < triggers.Count; i++)
                if (triggers[i].eventID == id && triggers[i].callback != null)
                    triggers[i].callback.Invoke(eventData);
        }

        /// <summary>
        /// Only down, up, click and drag reach callbacks here; Unity's EventTrigger also answers
        /// enter, exit, drop, scroll and others.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
    }
}
