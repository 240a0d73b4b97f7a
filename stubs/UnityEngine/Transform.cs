// Stand-in for UnityEngine's Transform (Unity cannot be had here): the hierarchy and local position, rotation
// and scale; world values are computed on demand through the parents (lossyScale as the product of scales).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public enum Space
{
    World,
    Self
}

public class Transform : Component, IEnumerable
{
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    internal Transform par;
    internal List<Transform> kids = new List<Transform>();

    public bool hasChanged { get; set; } = true;

    public Vector3 localPosition { get { return lp; } set { lp = value; hasChanged = true; } }
    public Quaternion localRotation { get { return lr; } set { lr = value; hasChanged = true; } }
    public Vector3 localScale { get { return ls; } set { ls = value; hasChanged = true; } }
    public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

    public Vector3 position
    {
        get { return par == null ? lp : par.TransformPoint(lp); }
        set { localPosition = par == null ? value : par.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return par == null ? lr : par.rotation * lr; }
        set { localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
    }

    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    /// <summary>
    /// Unity derives lossyScale from the world matrix, so under rotated parents with non-uniform
    /// scale its value differs from this plain product.
    /// </summary>
    public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
    public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
    public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
    public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

    static Vector3 Div(Vector3 v, Vector3 s)
    {
        return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
    }

    public Vector3 TransformPoint(Vector3 p)
    {
        Vector3 q = lp + lr * Vector3.Scale(ls, p);
        return par == null ? q : par.TransformPoint(q);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        Vector3 q = par == null ? p : par.InverseTransformPoint(p);
        return Div(Quaternion.Inverse(lr) * (q - lp), ls);
    }

    public Vector3 TransformVector(Vector3 v)
    {
        Vector3 q = lr * Vector3.Scale(ls, v);
        return par == null ? q : par.TransformVector(q);
    }

    public Vector3 InverseTransformVector(Vector3 v)
    {
        Vector3 q = par == null ? v : par.InverseTransformVector(v);
        return Div(Quaternion.Inverse(lr) * q, ls);
    }

    public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
    public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
    public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
    public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

    public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
    public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
    public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
    public void LookAt(Vector3 worldPosition, Vector3 worldUp)
    {
        Vector3 d = worldPosition - position;
        if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
    }

    public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
    {
        Quaternion q = Quaternion.Euler(eulers);
        if (relativeTo == Space.Self) localRotation = lr * q;
        else rotation = q * rotation;
    }

    public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }

    public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
    {
        if (relativeTo == Space.Self) axis = TransformDirection(axis);
        rotation = Quaternion.AngleAxis(angle, axis) * rotation;
    }

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        position = point + q * (position - point);
        rotation = q * rotation;
    }

    public void Translate(Vector3 translation, Space relativeTo = Space.Self)
    {
        position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
    }

    public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

    // Hierarchy.
    public Transform parent { get { return par; } set { SetParent(value, true); } }
    public int childCount { get { return kids.Count; } }
    /// <summary>
    /// An index out of range throws the list's ArgumentOutOfRangeException here. Unity throws a
    /// UnityException saying the transform child is out of bounds.
    /// </summary>
    public Transform GetChild(int index) { return kids[index]; }
    public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

    public Transform root
    {
        get
        {
            Transform t = this;
            while (t.par != null) t = t.par;
            return t;
        }
    }

    public void SetParent(Transform p) { SetParent(p, true); }

    public void SetParent(Transform p, bool worldPositionStays)
    {
        // Nothing here stops p from being this transform or one of its descendants, which would
        // make root loop forever. Unity refuses to make such a parent.
        if (p == par) return;
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        par?.kids.Remove(this);
        par = p;
        p?.kids.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            localScale = p == null ? scale : Div(scale, p.lossyScale);
        }
        hasChanged = true;
        if (p != null && p.go.isPrefab) PlayerLoop.MarkPrefab(go);
        PlayerLoop.RefreshTree(go);
    }

    // A path of child names separated by '/'; inactive children count.
    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string part in path.Split('/'))
        {
            Transform next = null;
            foreach (Transform k in t.kids)
            {
                if (k.go.objectName == part)
                {
                    next = k;
                    break;
                }
            }
            if (next == null) return null;
            t = next;
        }
        return t;
    }

    // Local state for Instantiate.
    internal virtual void CopyFrom(Transform src)
    {
        lp = src.lp;
        lr = src.lr;
        ls = src.ls;
    }

    // AddComponent<RectTransform>() on an object that has a plain Transform.
    internal void ReplaceWith(Transform t)
    {
        t.CopyFrom(this);
        t.par = par;
        if (par != null) par.kids[par.kids.IndexOf(this)] = t;
        t.kids = kids;
        foreach (Transform k in kids) k.par = t;
        t.go = go;
        go.comps[go.comps.IndexOf(this)] = t;
        go.tr = t;
        destroyed = true;
    }
}
