// Stand-in for UnityEngine's Bounds (Unity cannot be had here): an axis-aligned box kept as centre and extents.
using System;
using System.Globalization;

namespace UnityEngine;

/// <summary>
/// Only part of Unity's Bounds is here: Intersects, Expand, IntersectRay and SqrDistance are
/// absent.
/// </summary>
public struct Bounds : IEquatable<Bounds>
{
    public Bounds(Vector3 center, Vector3 size)
    {
        this.center = center;
        extents = size * 0.5f;
    }

    public Vector3 center { get; set; }
    public Vector3 extents { get; set; }
    public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
    public Vector3 min { get { return center - extents; } set { SetMinMax(value, max); } }
    public Vector3 max { get { return center + extents; } set { SetMinMax(min, value); } }

    public void SetMinMax(Vector3 min, Vector3 max)
    {
        extents = (max - min) * 0.5f;
        center = min + extents;
    }
    public bool Contains(Vector3 p)
    {
        Vector3 lo = min, hi = max;
        return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
    }
    public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
    public void Encapsulate(Bounds b)
    {
        Encapsulate(b.min);
        Encapsulate(b.max);
    }
    // The point is clamped into the box (a point inside is returned unchanged).
    public Vector3 ClosestPoint(Vector3 p) { return Vector3.Min(Vector3.Max(p, min), max); }

    public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
    public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
    public bool Equals(Bounds o) { return center.Equals(o.center) && extents.Equals(o.extents); }
    public override bool Equals(object o) { return o is Bounds b && Equals(b); }
    public override int GetHashCode() { return HashCode.Combine(center, extents); }
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", center, extents);
    }
}
