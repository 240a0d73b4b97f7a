// Stand-in for UnityEngine's Object (Unity cannot be had here): identity with Unity's null rule (a destroyed
// object == null and is false), Instantiate (Serialization.Clone), Destroy at the end of the frame, finding.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    static int nextId;
    internal int id = ++nextId;
    internal bool destroyed;
    internal string objectName = "";

    public string name
    {
        get { return this is Component c && c.go != null ? c.go.objectName : objectName; }
        set
        {
            if (this is Component c && c.go != null) c.go.objectName = value;
            else objectName = value;
        }
    }

    public int GetInstanceID() { return id; }
    public override bool Equals(object other) { return ReferenceEquals(this, other); }
    public override int GetHashCode() { return id; }
    public override string ToString() { return name + " (" + GetType().FullName + ")"; }

    static bool Dead(Object o) { return o is null || o.destroyed; }
    public static bool operator ==(Object a, Object b) { return a is null || b is null ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return !Dead(o); }

    public static T Instantiate<T>(T original) where T : Object { return (T)Serialization.Instantiate(original, null, false, null, null); }
    public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Serialization.Instantiate(original, parent, false, null, null); }
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
    {
        return (T)Serialization.Instantiate(original, parent, worldPositionStays, null, null);
    }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        return (T)Serialization.Instantiate(original, null, false, position, rotation);
    }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
        return (T)Serialization.Instantiate(original, parent, false, position, rotation);
    }

    /// <summary>
    /// Destroy only queues the object. Unity also has Destroy with a delay and DestroyImmediate,
    /// and neither exists here.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (!Dead(obj) && !PlayerLoop.pendingDestroy.Contains(obj)) PlayerLoop.pendingDestroy.Add(obj);
    }

    // A scene load keeps the whole hierarchy the object belongs to.
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject g = target as GameObject ?? (target as Component)?.go;
        // The root is marked even when target is a child. Unity instead warns that
        // DontDestroyOnLoad works only for root GameObjects and does not keep a child.
        if (g != null) g.transform.root.gameObject.dontDestroy = true;
    }

    // Live scene objects only: active in hierarchy, never prefabs; creation order.
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        List<T> found = new List<T>();
        foreach (GameObject g in PlayerLoop.objects)
        {
            if (g.destroyed || g.isPrefab || !g.activeInHierarchy) continue;
            if (g is T gt) found.Add(gt);
            foreach (Component c in g.comps)
            {
                if (c is T t) found.Add(t);
            }
        }
        return found.ToArray();
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        T[] all = FindObjectsOfType<T>();
        return all.Length > 0 ? all[0] : null;
    }
}
