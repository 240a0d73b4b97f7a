// Stand-in for UnityEngine's Collision and ContactPoint (Unity cannot be had here): what Physics.Simulate
// hands to OnCollisionEnter/Stay/Exit, seen from the receiving collider's side.
namespace UnityEngine;

public struct ContactPoint
{
    public Vector3 point { get; internal set; }
    public Vector3 normal { get; internal set; }
    public Collider thisCollider { get; internal set; }
    public Collider otherCollider { get; internal set; }
}

public class Collision
{
    public ContactPoint[] contacts { get; internal set; }
    public Collider collider { get; internal set; }
    public Rigidbody rigidbody { get; internal set; }
    public Vector3 impulse { get; internal set; }
    public Vector3 relativeVelocity { get; internal set; }
    public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    public Transform transform { get { return collider != null ? collider.transform : null; } }
}
