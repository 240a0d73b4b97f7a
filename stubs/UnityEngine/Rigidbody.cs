// Stand-in for UnityEngine's Rigidbody (Unity cannot be had here): no solver; Physics.Simulate moves a
// non-kinematic body by its velocity each fixed step, AddForce changes the velocity by its ForceMode.
namespace UnityEngine;

public enum ForceMode
{
    Force = 0,
    Impulse = 1,
    VelocityChange = 2,
    Acceleration = 5
}

public enum RigidbodyConstraints
{
    None = 0,
    FreezePositionX = 2,
    FreezePositionY = 4,
    FreezePositionZ = 8,
    FreezeRotationX = 16,
    FreezeRotationY = 32,
    FreezeRotationZ = 64,
    FreezePosition = 14,
    FreezeRotation = 112,
    FreezeAll = 126
}

public enum RigidbodyInterpolation
{
    None,
    Interpolate,
    Extrapolate
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public Vector3 angularVelocity; // radians per second, world axes
    public float mass = 1f;
    public float drag;
    public float angularDrag = 0.05f;
    public bool useGravity = true;
    public bool isKinematic;
    public RigidbodyConstraints constraints;
    public RigidbodyInterpolation interpolation;

    public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        if (isKinematic) return;
        if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
        if (mode == ForceMode.Force || mode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
        velocity += force;
    }

    // One fixed step: gravity, drag, constraints, then move and turn.
    internal void Step(float dt)
    {
        if (useGravity) velocity += Physics.gravity * dt;
        velocity *= Mathf.Clamp01(1f - drag * dt);
        angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
        for (int i = 0; i < 3; i++)
        {
            if (((int)constraints & ((int)RigidbodyConstraints.FreezePositionX << i)) != 0) velocity[i] = 0f;
            if (((int)constraints & ((int)RigidbodyConstraints.FreezeRotationX << i)) != 0) angularVelocity[i] = 0f;
        }
        transform.position += velocity * dt;
        float w = angularVelocity.magnitude;
        if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
    }
}
