/// <summary>
/// InputModuleManager.cs
/// 
/// Lets you disable the inputs of other modules when one is being used.
/// </summary>
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets you disable the inputs of other modules when one is being used.
/// </summary>
public class WInputModuleManager : MonoBehaviour {
    public StandaloneInputModule[] modules;
    public float axisDeadZone;

    /// <summary>
    /// Any module whose axes pass the dead zone, or whose submit or cancel is pressed, becomes the
    /// only enabled one. If several act in one frame, the last in the array wins.
    /// </summary>
    void Update () {
        foreach (StandaloneInputModule module in modules) {
            bool move = Mathf.Abs(Input.GetAxisRaw(module.horizontalAxis)) >= axisDeadZone | Mathf.Abs(Input.GetAxisRaw(module.verticalAxis)) >= axisDeadZone;
            bool click = Input.GetButtonDown(module.submitButton) | Input.GetButtonDown(module.cancelButton);
            if (move | click) {
                foreach (StandaloneInputModule subModule in modules) {
                    subModule.enabled = subModule == module;
                }
            }
        }
    }
}
