using UnityEngine;

/// <summary>
/// A pad of two axes, x for right and left, y for up and down.
/// </summary>
[System.Serializable]
public class WDPad
{
    public WAxis x;
    public WAxis y;

    public Vector2 Value()
    {
        return new Vector2(x.Value(), y.Value());
    }
}
