// Stand-in for UnityEngine's Behaviour (Unity cannot be had here): a component that can be enabled; toggling
// a MonoBehaviour sends OnEnable/OnDisable through PlayerLoop.
namespace UnityEngine;

public class Behaviour : Component
{
    bool on = true;

    public bool enabled
    {
        get { return on; }
        set
        {
            if (on == value) return;
            on = value;
            if (this is MonoBehaviour m) PlayerLoop.Refresh(m);
        }
    }

    public bool isActiveAndEnabled { get { return on && go != null && go.activeInHierarchy; } }
}
