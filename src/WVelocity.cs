using UnityEngine;

/// <summary>
/// A velocity with its length and unit direction.
/// </summary>
public class WVelocity
{
    public Vector3 raw;
    public Vector3 dir;
    public float speed;

    // The last non-zero direction, never zero.
    public Vector3 lDir;

    public WVelocity(Vector3 initialDir)
    {
        dir = lDir = initialDir.normalized;
    }

    // A zero vector keeps the last direction, so dir stays usable.
    public void Update(Vector3 v)
    {
        raw = v;
        speed = v.magnitude;
        if (speed > 1e-5f)
        {
            lDir = v.normalized;
        }
        dir = lDir;
    }
}
