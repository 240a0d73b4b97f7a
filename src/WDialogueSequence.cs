using UnityEngine;

/// <summary>
/// A dialogue in the scene, played when the rider enters its trigger (tagged "Dialogue").
/// </summary>
public class WDialogueSequence : MonoBehaviour
{
    public WDialogue[] dialogue;
    public Collider startTrigger;
    public GameObject marker;

    // Shows or hides the marker and switches the start trigger.
    public void Enable(bool enable)
    {
        if (marker) { marker.SetActive(enable); }
        if (startTrigger) { startTrigger.enabled = enable; }
    }
}
