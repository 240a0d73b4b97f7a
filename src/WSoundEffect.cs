using UnityEngine;

/// <summary>
/// A one-shot sound played from a random clip, never the same one twice in a row.
/// </summary>
[System.Serializable]
public class WSoundEffect
{
    public AudioClip[] clips = new AudioClip[0];
    public float volume = 1f;
    public float pitch = 1f;

    // The clip played last.
    [HideInInspector]
    public int currentClip;
}
