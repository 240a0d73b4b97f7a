// Stand-in for UnityEngine's Time (Unity cannot be had here): clocks advanced by PlayerLoop.Frame from the
// host's frame durations; deltaTime is scaled and equals fixedDeltaTime inside the fixed step.
namespace UnityEngine;

public class Time
{
    internal static bool inFixed;
    internal static double frameTime, fixedStepTime, unscaled;
    static float dt, udt;

    public static float timeScale { get; set; } = 1f;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
    public static float unscaledDeltaTime { get { return udt; } }
    public static float fixedUnscaledDeltaTime { get { return timeScale > 0f ? fixedDeltaTime / timeScale : fixedDeltaTime; } }
    public static float time { get { return (float)(inFixed ? fixedStepTime : frameTime); } }
    public static float fixedTime { get { return (float)fixedStepTime; } }
    public static float unscaledTime { get { return (float)unscaled; } }
    /// <summary>
    /// realtimeSinceStartup advances only with the host's frame durations and always equals
    /// unscaledTime. In Unity it reads the real clock and changes within a frame.
    /// </summary>
    public static float realtimeSinceStartup { get { return (float)unscaled; } }
    public static int frameCount { get; private set; }

    internal static void BeginFrame(float seconds)
    {
        frameCount++;
        udt = seconds;
        dt = seconds * timeScale;
        unscaled += seconds;
        frameTime += dt;
    }

    internal static void BeginFixed()
    {
        inFixed = true;
        fixedStepTime += fixedDeltaTime;
    }

    internal static void Reset()
    {
        inFixed = false;
        frameTime = fixedStepTime = unscaled = 0;
        dt = udt = 0f;
        timeScale = 1f;
        fixedDeltaTime = 0.02f;
        frameCount = 0;
    }
}
