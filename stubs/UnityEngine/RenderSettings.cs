// Stand-in for UnityEngine's RenderSettings (Unity cannot be had here): the scene's fog values, kept.
namespace UnityEngine;

public sealed class RenderSettings : Object
{
    public static bool fog { get; set; }
    public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static float fogDensity { get; set; } = 0.01f;

    internal static void Reset()
    {
        fog = false;
        fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        fogDensity = 0.01f;
    }
}
