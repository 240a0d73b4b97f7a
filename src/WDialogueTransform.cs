using UnityEngine;

/// <summary>
/// Where a dialogue character stands for a line, and what it looks at (optional).
/// </summary>
[System.Serializable]
public class WDialogueTransform
{
    public Transform posAndRot;
    public Transform lookAt;
}
