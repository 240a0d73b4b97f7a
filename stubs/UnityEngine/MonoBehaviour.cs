// Stand-in for UnityEngine's MonoBehaviour (Unity cannot be had here): the game's scripts; messages are sent
// by PlayerLoop, coroutines run by Coroutine (Coroutines.cs).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Unity's MonoBehaviour also offers StartCoroutine by method name, plus Invoke, InvokeRepeating
/// and CancelInvoke; none of these exists here.
/// </summary>
public class MonoBehaviour : Behaviour
{
    internal bool awoken, notified, started;
    internal List<Coroutine> routines;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (destroyed || !go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        if (routines == null) routines = new List<Coroutine>();
        routines.RemoveAll(c => c.done);
        Coroutine co = new Coroutine(this, routine);
        routines.Add(co);
        PlayerLoop.coroutines.Add(co);
        co.Step();
        return co;
    }

    public void StopCoroutine(Coroutine routine)
    {
        if (routine != null) routine.done = true;
    }

    public void StopCoroutine(IEnumerator routine)
    {
        if (routines == null) return;
        foreach (Coroutine c in routines)
        {
            if (c.root == routine) c.done = true;
        }
    }

    public void StopAllCoroutines()
    {
        if (routines == null) return;
        foreach (Coroutine c in routines) c.done = true;
        routines.Clear();
    }

    public static void print(object message) { Debug.Log(message); }
}
