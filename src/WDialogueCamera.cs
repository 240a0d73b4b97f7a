using UnityEngine;

/// <summary>
/// Where the dialogue camera moves for a line: camera's pose and field of view, over movementTime
/// seconds along movementCurve. No camera means no move.
/// </summary>
[System.Serializable]
public class WDialogueCamera
{
    public Camera camera;
    public float movementTime;
    public AnimationCurve movementCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
}
