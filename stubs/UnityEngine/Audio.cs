// Stand-in for UnityEngine's AudioClip and AudioSource (Unity cannot be had here): silent clips with a length;
// a source plays for the clip's length in unscaled time times its pitch (forever when looping), one-shots too.
namespace UnityEngine;

public class AudioClip : Object
{
    public float length;

    public AudioClip() { }

    /// <summary>
    /// Unity's AudioClip has no public constructor and its length is read-only; clips there come
    /// from assets or AudioClip.Create.
    /// </summary>
    public AudioClip(string name, float length)
    {
        this.name = name;
        this.length = length;
    }

}

public class AudioBehaviour : Behaviour
{
}

public sealed class AudioSource : AudioBehaviour, IEngineUpdate
{
    public AudioClip clip;
    public bool loop, mute, playOnAwake = true;
    float vol = 1f, pit = 1f, pos, oneShotLeft;
    bool playing, paused, temporary;

    public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
    public float pitch { get { return pit; } set { pit = Mathf.Clamp(value, -3f, 3f); } }
    public float time { get { return pos; } set { pos = Mathf.Max(0f, value); } }
    public bool isPlaying { get { return isActiveAndEnabled && ((playing && !paused && clip != null) || oneShotLeft > 0f); } }

    public void Play()
    {
        if (playing) pos = 0f;
        playing = true;
        paused = false;
    }

    public void Stop()
    {
        playing = paused = false;
        pos = oneShotLeft = 0f;
    }

    public void Pause() { paused = playing; }

    /// <summary>
    /// volumeScale is ignored, unlike Unity, which scales the shot's loudness; only the longest
    /// pending duration is kept, e.g. a 2 s clip at pitch 0.5 keeps isPlaying true for 4 s.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
    {
        if (clip != null) oneShotLeft = Mathf.Max(oneShotLeft, clip.length / Mathf.Max(Mathf.Abs(pit), 0.0001f));
    }

    // A temporary object with its own source, destroyed when the clip has played.
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
    {
        if (clip == null) return;
        GameObject g = new GameObject("One shot audio");
        g.transform.position = position;
        AudioSource s = g.AddComponent<AudioSource>();
        s.clip = clip;
        s.volume = volume;
        s.temporary = true;
        s.Play();
    }

    void IEngineUpdate.EngineUpdate()
    {
        float dt = Time.unscaledDeltaTime * Mathf.Abs(pit);
        oneShotLeft = Mathf.Max(0f, oneShotLeft - Time.unscaledDeltaTime);
        if (playing && !paused && clip != null)
        {
            pos += dt;
            if (pos >= clip.length)
            {
                if (loop)
                {
                    pos = clip.length > 0f ? pos % clip.length : 0f;
                }
                else
                {
                    playing = false;
                    pos = 0f;
                }
            }
        }
        if (temporary && !isPlaying) Destroy(gameObject);
    }
}
