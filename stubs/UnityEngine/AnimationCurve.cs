// Stand-in for UnityEngine's AnimationCurve and Keyframe (Unity cannot be had here): keys with tangents,
// evaluated as cubic Hermite segments (tangents along the slope give straight lines, flat ones ease in and out),
// clamped to the first and last key.
using System;

namespace UnityEngine;

public struct Keyframe
{
    public float time, value, inTangent, outTangent;

    public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

    public Keyframe(float time, float value, float inTangent, float outTangent)
    {
        this.time = time;
        this.value = value;
        this.inTangent = inTangent;
        this.outTangent = outTangent;
    }
}

[Serializable]
public class AnimationCurve
{
    [SerializeField] Keyframe[] m_Keys = new Keyframe[0];

    public AnimationCurve() { }
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    public Keyframe[] keys
    {
        get { return (Keyframe[])m_Keys.Clone(); }
        set
        {
            m_Keys = (Keyframe[])value.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }
    }

    public int length { get { return m_Keys.Length; } }
    public Keyframe this[int index] { get { return m_Keys[index]; } }

    public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

    public int AddKey(Keyframe key)
    {
        int i = 0;
        while (i < m_Keys.Length && m_Keys[i].time < key.time) i++;
        if (i < m_Keys.Length && m_Keys[i].time == key.time) return -1;
        Keyframe[] k = new Keyframe[m_Keys.Length + 1];
        Array.Copy(m_Keys, k, i);
        Array.Copy(m_Keys, i, k, i + 1, m_Keys.Length - i);
        k[i] = key;
        m_Keys = k;
        return i;
    }

    /// <summary>
    /// This stub always clamps before the first key and after the last, and ignores tangent
    /// weights, unlike Unity, which follows preWrapMode and postWrapMode (clamp, loop or ping-pong)
    /// and supports weighted keys.
    /// </summary>
    public float Evaluate(float time)
    {
        Keyframe[] k = m_Keys;
        if (k.Length == 0) return 0f;
        if (time <= k[0].time) return k[0].value;
        if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
        int i = 1;
        while (k[i].time < time) i++;
        Keyframe a = k[i - 1], b = k[i];
        float dt = b.time - a.time;
        if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
        float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
        return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
            + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
    }

    public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
        return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

}
