// Stand-in for UnityEngine's Component (Unity cannot be had here): a part of one GameObject; the lookups
// forward to it.
using System;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject { get { return go; } }
    public Transform transform { get { return go.tr; } }
    public string tag { get { return go.tag; } set { go.tag = value; } }
    public bool CompareTag(string t) { return go.CompareTag(t); }
    public T GetComponent<T>() { return go.GetComponent<T>(); }
    public Component GetComponent(Type type) { return go.GetComponent(type); }
    public T[] GetComponents<T>() { return go.GetComponents<T>(); }
    public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
}
