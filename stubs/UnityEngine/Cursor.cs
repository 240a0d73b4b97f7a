// Stand-in for UnityEngine's Cursor (Unity cannot be had here): visibility and lock state, kept.
namespace UnityEngine;

public enum CursorLockMode
{
    None,
    Locked,
    Confined
}

public class Cursor
{
    public static bool visible { get; set; } = true;
    public static CursorLockMode lockState { get; set; }
}
