using UnityEngine;

/// <summary>
/// Holds the screen fader and the object pool on the game object; the pool is reached statically.
/// </summary>
public class WGameStuff : MonoBehaviour
{
    public static WPoolManager pooling;

    public WPoolManager pool;
    public WFader fader;

    void Awake()
    {
        pooling = pool;
    }
}
