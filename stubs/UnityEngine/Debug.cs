// Stand-in for UnityEngine's Debug (Unity cannot be had here): Log to stdout, LogWarning and LogError to
// stderr, each also raised through Application.logMessageReceived; drawing is a no-op.
using System;

namespace UnityEngine;

public enum LogType
{
    Error,
    Assert,
    Warning,
    Log,
    Exception
}

public class Debug
{
    static void Write(LogType type, object message)
    {
        string text = message == null ? "Null" : message.ToString();
        if (type == LogType.Log) Console.Out.WriteLine(text);
        else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : "Error: ") + text);
        Application.Raise(text, type);
    }

    public static void Log(object message) { Write(LogType.Log, message); }
    /// <summary>
    /// The context object is ignored here; Unity uses it only to highlight that object when the
    /// message is picked in the editor console.
    /// </summary>
    public static void Log(object message, Object context) { Write(LogType.Log, message); }
    public static void LogWarning(object message) { Write(LogType.Warning, message); }
    public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
    public static void LogError(object message) { Write(LogType.Error, message); }
    public static void LogError(object message, Object context) { Write(LogType.Error, message); }
    public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
    public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
}
