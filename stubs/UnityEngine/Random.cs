// Stand-in for UnityEngine's Random (Unity cannot be had here): a seedable generator (PlayerLoop.Reset seeds it
// from GAME_SEED, else 0); float ranges are inclusive, int ranges exclude their maximum.

namespace UnityEngine;

public sealed class Random
{
    static System.Random rng = new System.Random(0);

    public static void InitState(int seed) { rng = new System.Random(seed); }
    /// <summary>
    /// System.Random.NextDouble never returns 1, so value lies in [0, 1) and the float Range never
    /// reaches its maximum, whereas Unity's value is documented as inclusive of 1.0.
    /// </summary>
    public static float value { get { return (float)rng.NextDouble(); } }
    public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }
    public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive); }

    public static Vector3 insideUnitSphere
    {
        get
        {
            while (true)
            {
                Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                if (v.sqrMagnitude <= 1f) return v;
            }
        }
    }

    public static Vector2 insideUnitCircle
    {
        get
        {
            while (true)
            {
                Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                if (v.x * v.x + v.y * v.y <= 1f) return v;
            }
        }
    }

    public static Vector3 onUnitSphere
    {
        get
        {
            while (true)
            {
                Vector3 v = insideUnitSphere;
                if (v.sqrMagnitude > 1e-6f) return v.normalized;
            }
        }
    }

    // Uniform over rotations (a random unit quaternion).
    public static Quaternion rotation
    {
        get
        {
            float u = value, a = 2f * Mathf.PI * value, b = 2f * Mathf.PI * value;
            float s = Mathf.Sqrt(1f - u), t = Mathf.Sqrt(u);
            return new Quaternion(s * Mathf.Sin(a), s * Mathf.Cos(a), t * Mathf.Sin(b), t * Mathf.Cos(b));
        }
    }
}
