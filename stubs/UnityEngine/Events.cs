// Stand-in for Unity's UnityEvent/UnityAction (Unity cannot be had here): persistent calls (the inspector's,
// here added by the scene code; kept and remapped by Instantiate) run by reflection, then runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

[Serializable]
public class PersistentCall
{
    public Object target;
    public string methodName;
    public object[] arguments;
}

[Serializable]
public abstract class UnityEventBase
{
    public List<PersistentCall> persistentCalls = new List<PersistentCall>();
    [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

    // arguments given are passed as they are; none to a method with parameters passes the event's own arguments.
    public void AddPersistentListener(Object target, string methodName, params object[] arguments)
    {
        persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });
    }

    // A GameObject target: the GameObject's own method if it has one (SetActive), else each MonoBehaviour's.
    protected void InvokePersistent(object[] dynamic)
    {
        foreach (PersistentCall pc in persistentCalls.ToArray())
        {
            if (pc.target == null) continue;
            object[] args = pc.arguments ?? new object[0];
            // Unity binds a persistent call to its one target object and does not fall back to
            // that object's MonoBehaviours as this stub does.
            if (pc.target is GameObject g && Find(typeof(GameObject), pc.methodName, ref args, dynamic) == null)
            {
                foreach (Component c in g.comps.ToArray())
                {
                    if (c is MonoBehaviour) Call(c, pc.methodName, args, dynamic);
                }
            }
            else Call(pc.target, pc.methodName, args, dynamic);
        }
    }

    static MethodInfo Find(Type type, string name, ref object[] args, object[] dynamic)
    {
        MethodInfo mi = PlayerLoop.Method(type, name, args.Length);
        if (mi != null || args.Length > 0 || dynamic.Length == 0) return mi;
        mi = PlayerLoop.Method(type, name, dynamic.Length);
        if (mi != null) args = dynamic;
        return mi;
    }

    static void Call(object target, string name, object[] args, object[] dynamic)
    {
        MethodInfo mi = Find(target.GetType(), name, ref args, dynamic);
        if (mi == null) return;
        ParameterInfo[] p = mi.GetParameters();
        object[] a = new object[p.Length];
        for (int i = 0; i < a.Length; i++) a[i] = PlayerLoop.Arg(args[i], p[i].ParameterType);
        try
        {
            mi.Invoke(target, a);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) { listeners.Add(call); }
    /// <summary>
    /// Only the first equal delegate is removed when the same one was added twice; Unity removes
    /// every runtime listener with that target and method.
    /// </summary>
    public void RemoveListener(UnityAction call) { listeners.Remove(call); }

    public void Invoke()
    {
        InvokePersistent(new object[0]);
        foreach (UnityAction a in listeners.ToArray()) a();
    }
}

[Serializable]
public abstract class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
    public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

    public void Invoke(T0 arg0)
    {
        InvokePersistent(new object[] { arg0 });
        foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
    }
}
