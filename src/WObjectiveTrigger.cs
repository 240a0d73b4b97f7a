/*
 * Marks one objective: Enable shows or hides its marker along with its trigger collider, and
 * Trigger plays its sound.
 */
using UnityEngine;

public class WObjectiveTrigger : MonoBehaviour
{
    public Collider trigger;
    public GameObject marker;
    public AudioSource sound;

    public void Trigger()
    {
        sound.Play();
    }
    public void Enable(bool enable)
    {
        trigger.enabled = enable;
        marker.SetActive(enable);
    }
}
