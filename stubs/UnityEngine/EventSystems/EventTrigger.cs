// Stand-in for Unity's EventTrigger (Unity cannot be had here): its entries run their callbacks when the object
// receives the matching event (select, cancel, pointer enter...).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems;

public enum EventTriggerType
{
    PointerEnter,
    PointerExit,
    PointerDown,
    PointerUp,
    PointerClick,
    Drag,
    Drop,
    Scroll,
    UpdateSelected,
    Select,
    Deselect,
    Move,
    InitializePotentialDrag,
    BeginDrag,
    EndDrag,
    Submit,
    Cancel
}

public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
    IPointerClickHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
{
    [Serializable]
    public class TriggerEvent : UnityEvent<BaseEventData>
    {
    }

    [Serializable]
    public class Entry
    {
        public EventTriggerType eventID = EventTriggerType.PointerClick;
        public TriggerEvent callback = new TriggerEvent();
    }

    /// <summary>
    /// Entries for Drag, Drop, Scroll, UpdateSelected, InitializePotentialDrag, BeginDrag or
    /// EndDrag never fire in this stub, which has no handler for those events; Unity's EventTrigger
    /// handles them all.
    /// </summary>
    public List<Entry> triggers = new List<Entry>();

    void Execute(EventTriggerType id, BaseEventData eventData)
    {
        foreach (Entry e in triggers.ToArray())
        {
            if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
    public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
    public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
    public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
    public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
    public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
    public virtual void OnMove(AxisEventData eventData) { Execute(EventTriggerType.Move, eventData); }
    public virtual void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
    public virtual void OnCancel(BaseEventData eventData) { Execute(EventTriggerType.Cancel, eventData); }
}
