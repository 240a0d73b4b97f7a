// Stand-in for Unity's input modules (Unity cannot be had here): the standalone module sends submit and cancel
// to the selected object when its named buttons go down (no pointer raycasts, no navigation).
namespace UnityEngine.EventSystems;

public abstract class BaseInputModule : UIBehaviour
{
    public EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
    public virtual bool IsModuleSupported() { return true; }
    public abstract void Process();
}

public abstract class PointerInputModule : BaseInputModule
{
}

public class StandaloneInputModule : PointerInputModule
{
    public string horizontalAxis = "Horizontal", verticalAxis = "Vertical", submitButton = "Submit", cancelButton = "Cancel";
    public float inputActionsPerSecond = 10f, repeatDelay = 0.5f;
    public bool forceModuleActive;

    public override void Process()
    {
        EventSystem es = eventSystem;
        GameObject sel = es != null ? es.currentSelectedGameObject : null;
        if (sel == null) return;
        BaseEventData data = new BaseEventData(es);
        if (Input.GetButtonDown(submitButton)) ExecuteEvents.Execute(sel, data, ExecuteEvents.submitHandler);
        if (Input.GetButtonDown(cancelButton)) ExecuteEvents.Execute(sel, data, ExecuteEvents.cancelHandler);
    }
}
