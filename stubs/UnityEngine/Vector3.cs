// Stand-in for UnityEngine's Vector3 (Unity cannot be had here): Unity's documented vector maths (left-handed, y up).
using System;
using System.Globalization;

namespace UnityEngine;

/// <summary>
/// Unity's Vector3 also has SignedAngle, SmoothDamp and OrthoNormalize, which this stub lacks.
/// </summary>
public struct Vector3 : IEquatable<Vector3>
{
    public const float kEpsilon = 1e-5f;
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    public Vector3(float x, float y) : this(x, y, 0f)
    {
    }

    public float this[int i]
    {
        get { return i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException("Invalid Vector3 index!"); }
        set
        {
            if (i == 0) x = value;
            else if (i == 1) y = value;
            else if (i == 2) z = value;
            else throw new IndexOutOfRangeException("Invalid Vector3 index!");
        }
    }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
    public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
    public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

    public float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public Vector3 normalized { get { return Normalize(this); } }
    public void Normalize() { this = Normalize(this); }
    public static Vector3 Normalize(Vector3 v)
    {
        float m = v.magnitude;
        return m > kEpsilon ? v / m : zero;
    }

    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Cross(Vector3 a, Vector3 b)
    {
        return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
    public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
    public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
    public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 d = target - current;
        float sq = d.sqrMagnitude;
        if (sq == 0f || (maxDistanceDelta >= 0f && sq <= maxDistanceDelta * maxDistanceDelta))
        {
            return target;
        }
        return current + d / (float)Math.Sqrt(sq) * maxDistanceDelta;
    }
    public static Vector3 ClampMagnitude(Vector3 v, float maxLength)
    {
        return v.sqrMagnitude > maxLength * maxLength ? v.normalized * maxLength : v;
    }
    public static Vector3 Project(Vector3 v, Vector3 onNormal)
    {
        float sq = Dot(onNormal, onNormal);
        return sq < Mathf.Epsilon ? zero : onNormal * (Dot(v, onNormal) / sq);
    }
    public static Vector3 ProjectOnPlane(Vector3 v, Vector3 planeNormal)
    {
        float sq = Dot(planeNormal, planeNormal);
        return sq < Mathf.Epsilon ? v : v - planeNormal * (Dot(v, planeNormal) / sq);
    }
    public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
    {
        return inDirection - inNormal * (2f * Dot(inNormal, inDirection));
    }
    // Unsigned angle in degrees, 0..180.
    public static float Angle(Vector3 from, Vector3 to)
    {
        float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
        return d < 1e-15f ? 0f : (float)Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
    }

    // Turns unit vector a toward unit vector b by the given radians in the plane they span.
    static Vector3 Turn(Vector3 a, Vector3 b, float radians)
    {
        Vector3 axis = Cross(a, b);
        if (axis.sqrMagnitude < 1e-12f)
        {
            if (Dot(a, b) > 0f)
            {
                return a;
            }
            axis = Cross(a, Math.Abs(a.x) < 0.9f ? right : up);
        }
        return a * (float)Math.Cos(radians) + Cross(axis.normalized, a) * (float)Math.Sin(radians);
    }
    static float Between(Vector3 a, Vector3 b) { return (float)Math.Atan2(Cross(a, b).magnitude, Dot(a, b)); }
    // Direction interpolated on the sphere, magnitude linearly.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }
    public static Vector3 SlerpUnclamped(Vector3 a, Vector3 b, float t)
    {
        float ma = a.magnitude, mb = b.magnitude;
        if (ma < kEpsilon || mb < kEpsilon)
        {
            return LerpUnclamped(a, b, t);
        }
        Vector3 da = a / ma, db = b / mb;
        return Turn(da, db, Between(da, db) * t) * (ma + (mb - ma) * t);
    }
    public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
    {
        float mc = current.magnitude, mt = target.magnitude;
        if (mc < kEpsilon || mt < kEpsilon)
        {
            return MoveTowards(current, target, maxMagnitudeDelta);
        }
        Vector3 dc = current / mc, dt = target / mt;
        float angle = Between(dc, dt);
        float step = Math.Max(Math.Min(maxRadiansDelta, angle), angle - Mathf.PI);
        return Turn(dc, dt, step) * Mathf.MoveTowards(mc, mt, maxMagnitudeDelta);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    // Unity's == is approximate: closer than 1e-5.
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < kEpsilon * kEpsilon; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    public bool Equals(Vector3 o) { return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z); }
    public override bool Equals(object o) { return o is Vector3 v && Equals(v); }
    public override int GetHashCode() { return HashCode.Combine(x, y, z); }
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }
}
