// Stand-in for UnityEngine's GameObject (Unity cannot be had here): components, activation (messages through
// PlayerLoop), tag, layer, finding by name or tag, SendMessage by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal List<Component> comps = new List<Component>();
    internal Transform tr;
    internal bool active = true, isPrefab, dontDestroy, deferred;
    string tagName = "Untagged";

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, false) { }
    public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
    {
        foreach (Type t in components)
        {
            if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
    }

    internal GameObject(string name, bool rect)
    {
        objectName = name;
        PlayerLoop.objects.Add(this);
        if (PlayerLoop.deferList != null)
        {
            deferred = true;
            PlayerLoop.deferList.Add(this);
        }
        PlayerLoop.Attach(this, rect ? new RectTransform() : new Transform());
    }

    internal IEnumerable<Component> components { get { return comps; } }
    public Transform transform { get { return tr; } }
    public GameObject gameObject { get { return this; } }
    /// <summary>
    /// Any string is kept as the tag and null becomes Untagged; Unity throws for a tag that is not
    /// defined in its tag manager.
    /// </summary>
    public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
    public int layer { get; set; }
    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy { get { return active && (tr.par == null || tr.par.go.activeInHierarchy); } }
    public bool CompareTag(string t) { return tagName == t; }

    public void SetActive(bool value)
    {
        if (active == value) return;
        active = value;
        PlayerLoop.RefreshTree(this);
    }

    public T GetComponent<T>()
    {
        foreach (Component c in comps)
        {
            if (c is T t) return t;
        }
        return default;
    }

    public Component GetComponent(Type type)
    {
        foreach (Component c in comps)
        {
            if (type.IsInstanceOfType(c)) return c;
        }
        return null;
    }

    public T[] GetComponents<T>()
    {
        List<T> list = new List<T>();
        foreach (Component c in comps)
        {
            if (c is T t) list.Add(t);
        }
        return list.ToArray();
    }

    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        T[] all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        List<T> list = new List<T>();
        Collect(tr, includeInactive, list);
        return list.ToArray();
    }

    static void Collect<T>(Transform t, bool includeInactive, List<T> list)
    {
        if (!includeInactive && !t.go.activeInHierarchy) return;
        foreach (Component c in t.go.comps)
        {
            if (c is T x) list.Add(x);
        }
        foreach (Transform k in t.kids) Collect(k, includeInactive, list);
    }

    /// <summary>
    /// Inactive parents are searched too in this stub; Unity's GetComponentInParent without
    /// includeInactive returns components of active objects only.
    /// </summary>
    public T GetComponentInParent<T>()
    {
        for (Transform t = tr; t != null; t = t.par)
        {
            T c = t.go.GetComponent<T>();
            if (c != null) return c;
        }
        return default;
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type type)
    {
        if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
        if (typeof(Transform).IsAssignableFrom(type)) return tr;
        Component c = (Component)Activator.CreateInstance(type, true);
        PlayerLoop.Attach(this, c);
        if (c is MonoBehaviour m)
        {
            Serialization.FillDefaults(m);
            PlayerLoop.Refresh(m);
        }
        return c;
    }

    // Every MonoBehaviour of the object (active ones only, as Unity), public or private, with or without the one parameter.
    public void SendMessage(string methodName, object value = null)
    {
        if (destroyed || !activeInHierarchy) return;
        for (int i = 0; i < comps.Count; i++)
        {
            if (comps[i] is MonoBehaviour m) PlayerLoop.Send(m, methodName, value, value != null);
        }
    }

    static IEnumerable<GameObject> Live()
    {
        foreach (GameObject g in PlayerLoop.objects.ToArray())
        {
            if (!g.destroyed && !g.isPrefab && g.activeInHierarchy) yield return g;
        }
    }

    // A name with '/' is a path from a root object.
    public static GameObject Find(string name)
    {
        int slash = name.IndexOf('/');
        foreach (GameObject g in Live())
        {
            if (slash < 0 && g.objectName == name) return g;
            if (slash >= 0 && g.tr.par == null && g.objectName == name.Substring(0, slash))
            {
                Transform t = g.tr.Find(name.Substring(slash + 1));
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
        }
        return null;
    }

    public static GameObject FindWithTag(string tag)
    {
        foreach (GameObject g in Live())
        {
            if (g.tagName == tag) return g;
        }
        return null;
    }

}
