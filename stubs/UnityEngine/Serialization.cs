// Stand-in for Unity's serializer (Unity cannot be had here): the serialized defaults of new components and the
// deep copy behind Instantiate. The game's types keep Unity's serialized fields (public or [SerializeField],
// not static/readonly/[NonSerialized], of a serializable type); the stand-in's own components copy all fields
// but [NonSerialized] and delegates. References into the cloned hierarchy are remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

internal static class Serialization
{
    static readonly Assembly engine = typeof(Object).Assembly;
    static Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();

    static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

    // A [Serializable] plain class or struct of the game or the stand-in (not a system collection, not an Object).
    static bool Plain(Type t)
    {
        return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }

    static bool Serializable(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        // Jagged arrays and lists of lists count as serializable here because only the element
        // type is checked. Unity does not serialize nested containers like these.
        if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
        if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
        if (t.IsInterface || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t)) return false;
        return t.Assembly == engine ? t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) : Plain(t);
    }

    static bool Core(Type t)
    {
        return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
    }

    // all: every instance field but [NonSerialized] and delegates; else Unity's serialized fields.
    static FieldInfo[] Fields(Type type, bool all)
    {
        FieldInfo[] r;
        if (cache.TryGetValue((type, all), out r)) return r;
        List<FieldInfo> list = new List<FieldInfo>();
        for (Type t = type; t != null && !Core(t); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                if (all || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)) list.Add(f);
            }
        }
        return cache[(type, all)] = list.ToArray();
    }

    static object New(Type t)
    {
        return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }

    // Serialized fields of string, array, List or [Serializable] class type are never null, recursively.
    internal static void FillDefaults(object o) { Fill(o, new List<Type>()); }

    static void Fill(object o, List<Type> stack)
    {
        stack.Add(o.GetType());
        foreach (FieldInfo f in Fields(o.GetType(), false))
        {
            object v = f.GetValue(o), n = v ?? Default(f.FieldType, stack);
            if (n == null) continue;
            FillInside(n, stack);
            if (n != v || f.FieldType.IsValueType) f.SetValue(o, n);
        }
        stack.RemoveAt(stack.Count - 1);
    }

    static object Default(Type t, List<Type> stack)
    {
        if (t == typeof(string)) return "";
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        if (IsList(t)) return Activator.CreateInstance(t);
        // A [Serializable] class that is already being filled further up the stack is left null
        // here, so a self-referencing type stops at its first repeat. Unity instead fills such
        // nesting down to its depth limit.
        return !t.IsValueType && Plain(t) && !stack.Contains(t) ? New(t) : null;
    }

    static void FillInside(object v, List<Type> stack)
    {
        Type t = v.GetType();
        if (t.IsArray || IsList(t))
        {
            IList l = (IList)v;
            Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            if (e.IsPrimitive || e.IsEnum || typeof(Object).IsAssignableFrom(e)) return;
            for (int i = 0; i < l.Count; i++)
            {
                object x = l[i] ?? Default(e, stack);
                if (x == null) continue;
                FillInside(x, stack);
                l[i] = x;
            }
        }
        else if (Plain(t) && !stack.Contains(t)) Fill(v, stack);
    }

    // A deep copy by Unity's rules; map holds the remapped Objects and the plain instances already copied.
    static object Copy(object v, Dictionary<object, object> map)
    {
        if (v == null || v is string || v is Delegate || v is Type) return v;
        object r;
        if (v is Object o) return map.TryGetValue(o, out r) ? r : o;
        Type t = v.GetType();
        if (t.IsPrimitive || t.IsEnum) return v;
        if (t.IsValueType)
        {
            if (t.Assembly != engine && Plain(t)) CopyFields(v, v, map);
            return v;
        }
        if (map.TryGetValue(v, out r)) return r;
        if (v is Array a && t.GetArrayRank() == 1)
        {
            Array n = Array.CreateInstance(t.GetElementType(), a.Length);
            map[v] = n;
            for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
            return n;
        }
        if (IsList(t))
        {
            IList n = (IList)Activator.CreateInstance(t);
            map[v] = n;
            foreach (object e in (IList)v) n.Add(Copy(e, map));
            return n;
        }
        if (v is IDictionary d && t.IsGenericType)
        {
            IDictionary n = (IDictionary)Activator.CreateInstance(t);
            map[v] = n;
            foreach (DictionaryEntry e in d) n[Copy(e.Key, map)] = Copy(e.Value, map);
            return n;
        }
        if (Plain(t))
        {
            object n = New(t);
            map[v] = n;
            CopyFields(v, n, map);
            return n;
        }
        return v;
    }

    static void CopyFields(object src, object dst, Dictionary<object, object> map)
    {
        foreach (FieldInfo f in Fields(src.GetType(), src.GetType().Assembly == engine)) f.SetValue(dst, Copy(f.GetValue(src), map));
    }

    // Instantiate: a GameObject or a Component's whole GameObject (the copy's matching part is returned);
    // any other Object is copied on its own.
    internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
    {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject src = original as GameObject ?? (original as Component)?.go;
        if (src == null)
        {
            Object copy = (Object)New(original.GetType());
            CopyFields(original, copy, map);
            copy.objectName = original.objectName + "(Clone)";
            return copy;
        }
        List<GameObject> outer = PlayerLoop.deferList, made = outer ?? new List<GameObject>();
        List<Component> parts = new List<Component>();
        GameObject root;
        PlayerLoop.deferList = made;
        try
        {
            root = Make(src, null, map, parts);
        }
        finally
        {
            PlayerLoop.deferList = outer;
        }
        foreach (Component s in parts)
        {
            Component d = (Component)map[s];
            if (s is Behaviour b) ((Behaviour)d).enabled = b.enabled;
            CopyFields(s, d, map);
            if (d is MonoBehaviour) FillDefaults(d);
        }
        root.objectName = src.objectName + "(Clone)";
        Transform rt = root.tr;
        rt.lp = src.tr.position;
        rt.lr = src.tr.rotation;
        if (parent != null)
        {
            if (!worldStays)
            {
                rt.lp = src.tr.lp;
                rt.lr = src.tr.lr;
            }
            rt.SetParent(parent, worldStays);
        }
        if (position.HasValue)
        {
            rt.position = position.Value;
            rt.rotation = rotation.Value;
        }
        if (outer == null) PlayerLoop.Wake(made);
        return (Object)map[original];
    }

    static GameObject Make(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> parts)
    {
        GameObject d = new GameObject(s.objectName, s.tr is RectTransform);
        d.tag = s.tag;
        d.layer = s.layer;
        d.active = s.active;
        map[s] = d;
        map[s.tr] = d.tr;
        d.tr.CopyFrom(s.tr);
        if (parent != null)
        {
            d.tr.par = parent;
            parent.kids.Add(d.tr);
        }
        foreach (Component c in s.comps)
        {
            if (c is Transform) continue;
            Component n = (Component)New(c.GetType());
            PlayerLoop.Attach(d, n);
            map[c] = n;
            parts.Add(c);
        }
        foreach (Transform k in s.tr.kids) Make(k.go, d.tr, map, parts);
        return d;
    }
}
