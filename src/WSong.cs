/*
 * Holds a music clip with its title, artist and volume.
 */
using UnityEngine;

[System.Serializable]
public class WSong
{
    public AudioClip clip;
    public string title;
    public string artist;
    public float volume = 1f;
}
