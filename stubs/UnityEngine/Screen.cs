// Stand-in for UnityEngine's Screen and Resolution (Unity cannot be had here): a 1920x1080 display at 60 Hz;
// SetResolution keeps the size asked for, currentResolution stays the display's own.
namespace UnityEngine;

public struct Resolution
{
    public int width;
    public int height;
    public int refreshRate;

    public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
}

public sealed class Screen
{
    public static int width { get; private set; } = 1920;
    public static int height { get; private set; } = 1080;
    public static bool fullScreen { get; set; } = true;
    public static float dpi { get { return 96f; } }
    public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }

    public static void SetResolution(int width, int height, bool fullscreen)
    {
        Screen.width = width;
        Screen.height = height;
        fullScreen = fullscreen;
    }

    internal static void Reset() { SetResolution(1920, 1080, true); }
}
