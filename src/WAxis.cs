using UnityEngine;

/// <summary>
/// A named Input axis, a key pair and a pair of touch buttons summed into -1..1. Past threshold
/// either way it also counts as a held button.
/// </summary>
[System.Serializable]
public class WAxis
{
    public string axis;
    public KeyCode positive;
    public KeyCode negative;
    public float threshold = 0.5f;
    public WTouchButton plus;
    public WTouchButton minus;

    // Button state: the frame it was taken, held then, and held the time before.
    int frame = -1;
    bool down;
    bool wasDown;

    public float Value()
    {
        float v = string.IsNullOrEmpty(axis) ? 0f : Input.GetAxisRaw(axis);
        if (positive != KeyCode.None && Input.GetKey(positive)) v += 1f;
        if (negative != KeyCode.None && Input.GetKey(negative)) v -= 1f;
        if (plus != null && plus.IsDown()) v += 1f;
        if (minus != null && minus.IsDown()) v -= 1f;
        return Mathf.Clamp(v, -1f, 1f);
    }

    /// <summary>
    /// Takes the button state once a frame, so every read in a frame sees the same edges.
    /// </summary>
    public void Update()
    {
        if (frame != Time.frameCount)
        {
            frame = Time.frameCount;
            wasDown = down;
            down = Mathf.Abs(Value()) > threshold;
        }
    }

    public bool IsDown()
    {
        Update();
        return down;
    }

    public bool WasPressed()
    {
        Update();
        return down && !wasDown;
    }

    public bool WasReleased()
    {
        Update();
        return wasDown && !down;
    }
}
