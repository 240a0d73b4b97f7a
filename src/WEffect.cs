using UnityEngine;

/// <summary>
/// A pooled effect: Play starts its particles and sound, and after duration it goes back to the
/// pool, since nothing else returns it.
/// </summary>
public class WEffect : MonoBehaviour
{
    // Seconds; 0 takes the longest of its particle systems and its sound.
    public float duration;

    public void Play()
    {
        float seconds = duration;
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.Play();
            if (duration <= 0f)
            {
                seconds = Mathf.Max(seconds, ps.main.duration);
            }
        }
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.Play();
            if (duration <= 0f && source.clip != null)
            {
                seconds = Mathf.Max(seconds, source.clip.length);
            }
        }
        StopAllCoroutines();
        StartCoroutine(WGame.Live(gameObject, seconds, false));
    }
}
