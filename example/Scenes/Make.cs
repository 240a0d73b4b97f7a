using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the Unity editor does for a scene: makes objects and parts and links them. Fill is the one
/// small filler that gives each still-empty field of a built-in part type a blank part; the game's
/// own components and every link between them are set by hand in the scene builders.
/// </summary>
public static class Make
{
    /// <summary>A new object under the parent, at a local position.</summary>
    public static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A new object under the parent holding one T.</summary>
    public static T Part<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
    {
        GameObject go = UI(typeof(T)) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Part<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button whose click calls the method on the target, as an inspector-wired onClick.</summary>
    public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, params object[] arguments)
    {
        Button b = Part<Button>(name, parent);
        Part<Image>("image", b.transform);
        if (target != null)
            b.onClick.AddPersistentListener(target, method, arguments);
        return b;
    }

    public static AudioClip Clip(string name, float length = 1f)
    {
        return new AudioClip(name, length);
    }

    static bool UI(Type t)
    {
        return typeof(Graphic).IsAssignableFrom(t) || typeof(Selectable).IsAssignableFrom(t) || t == typeof(RectTransform)
            || typeof(Canvas).IsAssignableFrom(t) || t.Namespace == "UnityEngine.EventSystems";
    }

    /// <summary>
    /// Gives every still-null field of a built-in part type (Text, Image, Animator, AudioSource,
    /// Transform, GameObject, clips, sprites...) of the game's components under root a blank part,
    /// made as a child named after the field. Colliders and rigidbodies are left to the builder.
    /// </summary>
    public static void Fill(GameObject root)
    {
        var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
        foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            if (mb.GetType().Assembly != typeof(Component).Assembly)
                FillObject(mb, mb.transform, seen, 0);
    }

    static void FillObject(object o, Transform owner, HashSet<object> seen, int depth)
    {
        if (o == null || depth > 6 || !seen.Add(o))
            return;
        foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            object value = f.GetValue(o);
            if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                if ((value as UnityEngine.Object) == null && t.Assembly == typeof(Component).Assembly)
                {
                    UnityEngine.Object blank = Blank(t, f.Name, owner);
                    if (blank != null)
                        f.SetValue(o, blank);
                }
            }
            else if (t.IsClass && t != typeof(string) && !t.IsArray && !typeof(IList).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false))
                FillObject(value, owner, seen, depth + 1);
        }
    }

    static UnityEngine.Object Blank(Type t, string name, Transform owner)
    {
        if (t.IsAbstract || typeof(Collider).IsAssignableFrom(t) || t == typeof(Rigidbody) || t == typeof(UnityEngine.Object)
            || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
            return null;
        if (t == typeof(GameObject))
            return Obj(name, owner);
        if (typeof(Component).IsAssignableFrom(t))
        {
            GameObject go = UI(t) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(owner, false);
            return typeof(Transform).IsAssignableFrom(t) ? go.transform : go.AddComponent(t);
        }
        if (t == typeof(AudioClip))
            return Clip(name);
        return (UnityEngine.Object)Activator.CreateInstance(t, true);
    }
}
