// Stand-in for UnityEngine.AI's NavMeshAgent and NavMeshPath (Unity cannot be had here): no navigation mesh;
// the agent accelerates straight toward its destination, brakes to stop at the stopping distance and turns to
// face its walk; its path is the straight line (corners: where it is, the destination).

namespace UnityEngine.AI;

public sealed class NavMeshPath
{
    public Vector3[] corners = new Vector3[0];
}

public sealed class NavMeshAgent : Behaviour, IEngineUpdate
{
    public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset;
    public bool updatePosition = true, updateRotation = true, autoBraking = true, isStopped;
    public int areaMask = -1;
    Vector3 pos, dest, vel;
    bool hasDest, placed;

    Vector3 Pos { get { if (!placed || updatePosition) pos = transform.position; placed = true; return pos; } }

    public Vector3 destination { get { return hasDest ? dest : Pos; } set { SetDestination(value); } }
    public bool hasPath { get { return hasDest; } }
    /// <summary>
    /// pathPending is always false and isOnNavMesh always true in this stub, unlike Unity, where a
    /// newly requested path stays pending until it is computed and an agent off any NavMesh reports
    /// false.
    /// </summary>
    public bool pathPending { get { return false; } }
    public bool isOnNavMesh { get { return true; } }
    public Vector3 velocity { get { return vel; } set { vel = value; } }
    public Vector3 desiredVelocity { get { return Desired(); } }
    public Vector3 nextPosition { get { return Pos; } set { pos = value; placed = true; } }
    public float remainingDistance { get { return hasDest ? Vector3.Distance(Pos, dest) : 0f; } }
    public NavMeshPath path { get { return new NavMeshPath { corners = hasDest ? new[] { Pos, dest } : new Vector3[0] }; } }

    /// <summary>
    /// This stub accepts any target and always returns true, unlike Unity, which returns false when
    /// the destination request fails.
    /// </summary>
    public bool SetDestination(Vector3 target)
    {
        dest = target;
        hasDest = true;
        return true;
    }

    public bool Warp(Vector3 newPosition)
    {
        pos = newPosition;
        placed = true;
        transform.position = newPosition;
        vel = Vector3.zero;
        hasDest = false;
        return true;
    }

    Vector3 Desired()
    {
        if (!hasDest || isStopped) return Vector3.zero;
        Vector3 to = dest - Pos;
        float left = to.magnitude - stoppingDistance;
        if (left <= 0f) return Vector3.zero;
        float s = autoBraking ? Mathf.Min(speed, Mathf.Sqrt(2f * acceleration * left)) : speed;
        return to.normalized * s;
    }

    void IEngineUpdate.EngineUpdate()
    {
        float dt = Time.deltaTime;
        if (dt <= 0f) return;
        Vector3 p = Pos;
        vel = Vector3.MoveTowards(vel, Desired(), acceleration * dt);
        Vector3 step = vel * dt;
        if (hasDest && step.sqrMagnitude > (dest - p).sqrMagnitude) step = dest - p;
        pos = p + step;
        if (updatePosition) transform.position = pos;
        Vector3 flat = new Vector3(vel.x, 0f, vel.z);
        if (updateRotation && flat.sqrMagnitude > 1e-6f)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }
}
