// Stand-in for Unity's SceneManager (Unity cannot be had here): scenes are builders the host registers by
// name; LoadScene takes effect at the end of the frame (PlayerLoop destroys the old scene, then builds the new).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode
{
    Single,
    Additive
}

public struct Scene
{
    public string name { get; }
    internal Scene(string name) { this.name = name; }
    public bool IsValid() { return name != null; }
}

public class SceneManager
{
    static Dictionary<string, Action> builders = new Dictionary<string, Action>();
    internal static string pending;

    public static string activeSceneName { get; internal set; } = "";
    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    public static void Register(string name, Action builder) { builders[name] = builder; }
    public static void LoadScene(string sceneName) { pending = sceneName; }
    public static void LoadScene(string sceneName, LoadSceneMode mode) { pending = sceneName; }

    internal static Action Builder(string name)
    {
        Action b;
        return builders.TryGetValue(name, out b) ? b : null;
    }

    internal static void Loaded(string name) { sceneLoaded?.Invoke(new Scene(name), LoadSceneMode.Single); }

    internal static void Reset()
    {
        pending = null;
        activeSceneName = "";
        sceneLoaded = null;
    }
}
