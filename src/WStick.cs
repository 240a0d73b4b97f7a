using UnityEngine;

/// <summary>
/// An analogue stick read from two named Input axes.
/// </summary>
[System.Serializable]
public class WStick
{
    public string xAxis;
    public string yAxis;

    public Vector2 Value()
    {
        return new Vector2(
            string.IsNullOrEmpty(xAxis) ? 0f : Input.GetAxis(xAxis),
            string.IsNullOrEmpty(yAxis) ? 0f : Input.GetAxis(yAxis));
    }
}
