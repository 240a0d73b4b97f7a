// Stand-in for Unity's player loop (Unity cannot be had here): the host calls Reset, Build, Prefab and Frame;
// messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnAnimatorIK) are
// found by name by reflection, private and inherited too; exceptions are logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

// Per-frame tick of built-in components, after Update and the coroutines, before LateUpdate.
internal interface IEngineUpdate
{
    void EngineUpdate();
}

public static class PlayerLoop
{
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static List<Component> ticks = new List<Component>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    internal static List<Object> pendingDestroy = new List<Object>();
    internal static List<GameObject> deferList;
    static double fixedAccum;
    static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

    // A fresh world: everything gone at once (no messages), engine state back to its defaults.
    public static void Reset()
    {
        foreach (GameObject g in objects)
        {
            g.destroyed = true;
            foreach (Component c in g.comps) c.destroyed = true;
        }
        foreach (Coroutine c in coroutines) c.done = true;
        objects.Clear();
        behaviours.Clear();
        ticks.Clear();
        coroutines.Clear();
        pendingDestroy.Clear();
        deferList = null;
        fixedAccum = 0;
        Time.Reset();
        Input.ResetAll();
        Screen.Reset();
        Application.Reset();
        RenderSettings.Reset();
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        int seed;
        Random.InitState(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out seed) ? seed : 0);
        PlayerPrefs.Load();
        SceneManager.Reset();
        Physics.ResetWorld();
    }

    // Runs build with Awake/OnEnable deferred, then sends them in creation order to what is active and not prefab.
    public static void Build(Action build)
    {
        List<GameObject> outer = deferList, list = new List<GameObject>();
        deferList = list;
        try
        {
            build();
        }
        finally
        {
            deferList = outer;
        }
        if (outer != null) outer.AddRange(list);
        else Wake(list);
    }

    internal static void Wake(List<GameObject> list)
    {
        foreach (GameObject g in list)
        {
            g.deferred = false;
            Refresh(g);
        }
    }

    // Marks root and its children as a prefab: outside the scene, never woken, updated or found.
    public static GameObject Prefab(GameObject root)
    {
        MarkPrefab(root);
        RefreshTree(root);
        return root;
    }

    internal static void MarkPrefab(GameObject g)
    {
        g.isPrefab = true;
        foreach (Transform k in g.tr.kids) MarkPrefab(k.go);
    }

    // Host side: every live component of type T on scene objects (not prefabs), inactive ones too, in creation order.
    public static T[] AllComponents<T>()
    {
        List<T> list = new List<T>();
        foreach (GameObject g in objects)
        {
            if (g.destroyed || g.isPrefab) continue;
            foreach (Component c in g.comps)
            {
                if (c is T t) list.Add(t);
            }
        }
        return list.ToArray();
    }

    // One frame of the given real duration.
    public static void Frame(float seconds)
    {
        Time.BeginFrame(seconds);
        Input.BeginFrame();
        Starts();
        fixedAccum += Time.deltaTime;
        for (int n = 0; n < 10 && fixedAccum >= Time.fixedDeltaTime * 0.9999; n++)
        {
            fixedAccum -= Time.fixedDeltaTime;
            Time.BeginFixed();
            Starts();
            Call("FixedUpdate");
            try
            {
                Physics.Simulate(Time.fixedDeltaTime);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            Coroutine.Run(Coroutine.Fixed);
            Time.inFixed = false;
        }
        if (fixedAccum >= Time.fixedDeltaTime) fixedAccum = 0;
        Starts();
        Call("Update");
        Coroutine.Run(Coroutine.Frame);
        for (int i = 0; i < ticks.Count; i++)
        {
            Component c = ticks[i];
            if (c.destroyed || !Live(c.go) || c is Behaviour b && !b.enabled) continue;
            try
            {
                ((IEngineUpdate)c).EngineUpdate();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            // An animator's IK pass follows its own update.
            if (c is Animator a)
            {
                foreach (Component k in a.go.comps.ToArray())
                {
                    if (k is MonoBehaviour m && m.notified) Send(m, "OnAnimatorIK", 0, true);
                }
            }
        }
        Starts();
        Call("LateUpdate");
        Coroutine.Run(Coroutine.EndOfFrame);
        DestroyPending();
        string scene = SceneManager.pending;
        if (scene != null)
        {
            SceneManager.pending = null;
            LoadScene(scene);
        }
        objects.RemoveAll(g => g.destroyed);
        behaviours.RemoveAll(m => m.destroyed);
        ticks.RemoveAll(c => c.destroyed);
        coroutines.RemoveAll(c => c.done);
    }

    static bool Live(GameObject g) { return !g.destroyed && !g.isPrefab && !g.deferred && g.activeInHierarchy; }

    static void Starts()
    {
        for (int i = 0; i < behaviours.Count; i++)
        {
            MonoBehaviour m = behaviours[i];
            if (m.notified && !m.started && !m.destroyed)
            {
                m.started = true;
                Send(m, "Start", null, false);
            }
        }
    }

    static void Call(string message)
    {
        int n = behaviours.Count;
        for (int i = 0; i < n; i++)
        {
            MonoBehaviour m = behaviours[i];
            if (m.notified && m.started && !m.destroyed) Send(m, message, null, false);
        }
    }

    internal static void Attach(GameObject g, Component c)
    {
        c.go = g;
        g.comps.Add(c);
        if (c is Transform t) g.tr = t;
        if (c is MonoBehaviour m) behaviours.Add(m);
        if (c is IEngineUpdate) ticks.Add(c);
    }

    internal static void RefreshTree(GameObject g)
    {
        Refresh(g);
        foreach (Transform k in g.tr.kids.ToArray()) RefreshTree(k.go);
    }

    internal static void Refresh(GameObject g)
    {
        for (int i = 0; i < g.comps.Count; i++)
        {
            if (g.comps[i] is MonoBehaviour m) Refresh(m);
        }
    }

    // Brings one behaviour's messages in line with its state: Awake once when first active in hierarchy,
    // OnEnable/OnDisable when "active and enabled" changes; deactivation stops its coroutines.
    internal static void Refresh(MonoBehaviour m)
    {
        GameObject g = m.go;
        if (m.destroyed || g.deferred || g.isPrefab && !m.notified) return;
        bool act = g.activeInHierarchy && !g.isPrefab;
        if (act && !m.awoken)
        {
            m.awoken = true;
            Send(m, "Awake", null, false);
        }
        bool on = act && m.enabled && !m.destroyed && g.activeInHierarchy;
        if (on != m.notified)
        {
            m.notified = on;
            Send(m, on ? "OnEnable" : "OnDisable", null, false);
        }
        if (!g.activeInHierarchy || g.isPrefab) m.StopAllCoroutines();
    }

    // A method by name with argc parameters (-1: none or one, the one with a parameter preferred when withArg).
    internal static MethodInfo Method(Type type, string name, int argc)
    {
        var key = (type, name, argc);
        MethodInfo found;
        if (methods.TryGetValue(key, out found)) return found;
        for (Type t = type; t != null && found == null; t = t.BaseType)
        {
            foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                int n = mi.GetParameters().Length;
                if (mi.Name == name && !mi.ContainsGenericParameters && (argc < 0 ? n <= 1 : n == argc) && (found == null || n == 1)) found = mi;
            }
        }
        return methods[key] = found;
    }

    // Sends a message; a parameter gets value (converted, or its default when value is null); an IEnumerator
    // message (IEnumerator Start) runs as a coroutine.
    internal static void Send(MonoBehaviour m, string message, object value, bool withArg)
    {
        MethodInfo mi = withArg ? Method(m.GetType(), message, -1) : Method(m.GetType(), message, 0) ?? Method(m.GetType(), message, 1);
        if (mi == null) return;
        ParameterInfo[] p = mi.GetParameters();
        try
        {
            object r = mi.Invoke(m, p.Length == 0 ? null : new object[] { Arg(value, p[0].ParameterType) });
            if (r is IEnumerator e) m.StartCoroutine(e);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError(e.InnerException.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    internal static object Arg(object value, Type type)
    {
        if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(value)) return value;
        return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
    }

    internal static void DestroyPending()
    {
        while (pendingDestroy.Count > 0)
        {
            Object[] list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in list) DestroyNow(o);
        }
    }

    // OnDisable then OnDestroy (for behaviours that were awake), then the objects drop out of everything.
    internal static void DestroyNow(Object o)
    {
        if (o.destroyed) return;
        if (o is GameObject g)
        {
            List<GameObject> all = new List<GameObject>();
            Subtree(g, all);
            foreach (GameObject x in all) Retire(x.comps.ToArray(), false);
            foreach (GameObject x in all) Retire(x.comps.ToArray(), true);
            g.tr.par?.kids.Remove(g.tr);
            foreach (GameObject x in all)
            {
                x.destroyed = true;
                foreach (Component c in x.comps) c.destroyed = true;
            }
        }
        else if (o is Component c && !(c is Transform))
        {
            Retire(new[] { c }, false);
            Retire(new[] { c }, true);
            c.go.comps.Remove(c);
            c.destroyed = true;
        }
        else if (!(o is Component)) o.destroyed = true;
    }

    static void Subtree(GameObject g, List<GameObject> all)
    {
        all.Add(g);
        foreach (Transform k in g.tr.kids) Subtree(k.go, all);
    }

    static void Retire(Component[] comps, bool destroy)
    {
        foreach (Component c in comps)
        {
            if (!(c is MonoBehaviour m)) continue;
            if (!destroy)
            {
                m.StopAllCoroutines();
                if (m.notified)
                {
                    m.notified = false;
                    Send(m, "OnDisable", null, false);
                }
            }
            else if (m.awoken) Send(m, "OnDestroy", null, false);
        }
    }

    // Destroys the scene (all but DontDestroyOnLoad roots and prefabs), then builds the registered scene.
    static void LoadScene(string name)
    {
        Action builder = SceneManager.Builder(name);
        if (builder == null)
        {
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
            return;
        }
        foreach (GameObject g in objects.ToArray())
        {
            if (!g.destroyed && g.tr.par == null && !g.dontDestroy && !g.isPrefab) DestroyNow(g);
        }
        DestroyPending();
        SceneManager.activeSceneName = name;
        Build(builder);
        SceneManager.Loaded(name);
        // What the scene's wake-up destroyed is gone before its first frame.
        DestroyPending();
    }
}
