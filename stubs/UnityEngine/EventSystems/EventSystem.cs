// Stand-in for Unity's EventSystem, its event data, handler interfaces and ExecuteEvents (Unity cannot be had
// here): the selection with select/deselect events, and each frame the current system's first enabled input
// module processes input. No raycasting: the host sends pointer events to an object with ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems;

public abstract class UIBehaviour : MonoBehaviour
{
    public virtual bool IsActive() { return isActiveAndEnabled; }
}

public class EventSystem : UIBehaviour
{
    static List<EventSystem> systems = new List<EventSystem>();
    public GameObject firstSelectedGameObject;
    /// <summary>
    /// sendNavigationEvents and pixelDragThreshold are only stored in this stub; in Unity the
    /// standalone input module reads them to send move events and to start drags.
    /// </summary>
    public bool sendNavigationEvents = true;
    public int pixelDragThreshold = 10;
    GameObject selected;
    bool selecting;

    // As in Unity: the first of the enabled systems, unless one was made current.
    public static EventSystem current
    {
        get
        {
            systems.RemoveAll(s => s == null);
            return systems.Count > 0 ? systems[0] : null;
        }
        set
        {
            if (value == null || !systems.Remove(value)) return;
            systems.Insert(0, value);
        }
    }

    public GameObject currentSelectedGameObject { get { return selected; } }
    public bool alreadySelecting { get { return selecting; } }

    void OnEnable() { systems.Add(this); }
    void OnDisable() { systems.Remove(this); }

    public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, null); }

    public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
    {
        if (selecting)
        {
            Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
            return;
        }
        if (selected == this.selected) return;
        selecting = true;
        pointer ??= new BaseEventData(this);
        ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
        this.selected = selected;
        ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
        selecting = false;
    }

    void Update()
    {
        if (current != this) return;
        foreach (BaseInputModule m in GetComponents<BaseInputModule>())
        {
            // The first active module that reports itself supported is processed; Unity also ticks
            // every module and asks each whether it should activate before choosing one.
            if (m.isActiveAndEnabled && m.IsModuleSupported())
            {
                m.Process();
                return;
            }
        }
    }
}

public class BaseEventData
{
    readonly EventSystem system;
    public bool used { get; private set; }

    public BaseEventData(EventSystem eventSystem) { system = eventSystem; }

    public void Use() { used = true; }
    public void Reset() { used = false; }

    public GameObject selectedObject
    {
        get { return system != null ? system.currentSelectedGameObject : null; }
        set { system?.SetSelectedGameObject(value, this); }
    }
}

public class PointerEventData : BaseEventData
{
    public enum InputButton
    {
        Left,
        Right,
        Middle
    }

    public Vector2 position, delta, pressPosition;
    public InputButton button;
    public int clickCount, pointerId;
    public GameObject pointerEnter, pointerPress;

    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
}

public enum MoveDirection
{
    Left,
    Up,
    Right,
    Down,
    None
}

public class AxisEventData : BaseEventData
{
    public Vector2 moveVector;
    public MoveDirection moveDir = MoveDirection.None;

    public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
}

public interface IEventSystemHandler
{
}

public interface IPointerEnterHandler : IEventSystemHandler
{
    void OnPointerEnter(PointerEventData eventData);
}

public interface IPointerExitHandler : IEventSystemHandler
{
    void OnPointerExit(PointerEventData eventData);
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

public interface ISelectHandler : IEventSystemHandler
{
    void OnSelect(BaseEventData eventData);
}

public interface IDeselectHandler : IEventSystemHandler
{
    void OnDeselect(BaseEventData eventData);
}

public interface IMoveHandler : IEventSystemHandler
{
    void OnMove(AxisEventData eventData);
}

public interface ISubmitHandler : IEventSystemHandler
{
    void OnSubmit(BaseEventData eventData);
}

public interface ICancelHandler : IEventSystemHandler
{
    void OnCancel(BaseEventData eventData);
}

// Sends an event to every active and enabled component of the target that handles it.
public static class ExecuteEvents
{
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

    /// <summary>
    /// A wrong kind of event data reaches the handler as null here, whereas Unity's ExecuteEvents
    /// throws an ArgumentException for it.
    /// </summary>
    public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(d as PointerEventData);
    public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(d as PointerEventData);
    public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(d as PointerEventData);
    public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(d as PointerEventData);
    public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(d as PointerEventData);
    public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
    public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);
    public static readonly EventFunction<IMoveHandler> moveHandler = (h, d) => h.OnMove(d as AxisEventData);
    public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
    public static readonly EventFunction<ICancelHandler> cancelHandler = (h, d) => h.OnCancel(d);

    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
    {
        if (target == null) return false;
        List<T> handlers = new List<T>();
        foreach (Component c in target.GetComponents<Component>())
        {
            if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
        }
        // An exception from one handler leaves the remaining handlers uncalled and reaches the
        // caller; Unity catches each one, logs it and goes on.
        foreach (T h in handlers) functor(h, eventData);
        return handlers.Count > 0;
    }
}
