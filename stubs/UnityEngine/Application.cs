// Stand-in for UnityEngine's Application (Unity cannot be had here): platform from the GAME_PLATFORM
// environment variable (default LinuxPlayer), Quit only sets quitRequested for the host.
using System;

namespace UnityEngine;

public enum RuntimePlatform
{
    OSXEditor = 0,
    OSXPlayer = 1,
    WindowsPlayer = 2,
    WindowsEditor = 7,
    IPhonePlayer = 8,
    Android = 11,
    LinuxPlayer = 13,
    LinuxEditor = 16,
    WebGLPlayer = 17
}

public class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static bool quitRequested;
    public static event LogCallback logMessageReceived;
    public static RuntimePlatform platform { get; private set; } = Platform();
    public static int targetFrameRate { get; set; } = -1;
    public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
    public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }

    /// <summary>
    /// Unlike Unity, where Quit shuts the player down (and the editor ignores it), nothing stops
    /// here; the host has to read the flag.
    /// </summary>
    public static void Quit() { quitRequested = true; }

    internal static void Raise(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

    static RuntimePlatform Platform()
    {
        RuntimePlatform p;
        return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), true, out p) ? p : RuntimePlatform.LinuxPlayer;
    }

    internal static void Reset()
    {
        platform = Platform();
        quitRequested = false;
        targetFrameRate = -1;
    }
}
