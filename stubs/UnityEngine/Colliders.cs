// Stand-in for UnityEngine's colliders (Unity cannot be had here): each is a plain world shape, an
// oriented box (box; capsule as its bounding box; mesh as a unit box) or a sphere (sphere, wheel).
namespace UnityEngine;

// A collider's world shape: an oriented box (centre c, rotation q, half extents h) or a sphere (c, r).
internal struct ColliderShape
{
    public const float Contact = 0.01f; // Unity's default contact offset
    public bool box;
    public Vector3 c, h;
    public Quaternion q;
    public float r;

    Vector3 Local(Vector3 p) { return Quaternion.Inverse(q) * (p - c); }

    Vector3 Axis(int i)
    {
        Vector3 u = Vector3.zero;
        u[i] = 1f;
        return q * u;
    }

    // Half its length along the unit direction l.
    public float Extent(Vector3 l)
    {
        if (!box) return r;
        float e = 0f;
        for (int i = 0; i < 3; i++) e += h[i] * Mathf.Abs(Vector3.Dot(Axis(i), l));
        return e;
    }

    public Vector3 ClosestPoint(Vector3 p)
    {
        if (!box)
        {
            Vector3 d = p - c;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }
        Vector3 l = Local(p);
        for (int i = 0; i < 3; i++) l[i] = Mathf.Clamp(l[i], -h[i], h[i]);
        return c + q * l;
    }

    // Outward normal nearest to a point inside: the face of least depth, or radial for a sphere.
    Vector3 InsideNormal(Vector3 p)
    {
        if (!box) return (p - c).sqrMagnitude > 0f ? (p - c).normalized : Vector3.up;
        Vector3 l = Local(p), n = Vector3.zero;
        int a = 0;
        for (int i = 1; i < 3; i++) if (h[i] - Mathf.Abs(l[i]) < h[a] - Mathf.Abs(l[a])) a = i;
        n[a] = l[a] < 0f ? -1f : 1f;
        return q * n;
    }

    // Ray from o along unit d against this shape grown by rr: distance t and surface normal n.
    // False when missed or when o starts inside (Unity reports no hit then).
    public bool Ray(Vector3 o, Vector3 d, float rr, out float t, out Vector3 n)
    {
        t = 0f;
        n = Vector3.zero;
        if (!box)
        {
            float rad = r + rr, b = Vector3.Dot(o - c, d), k = (o - c).sqrMagnitude - rad * rad;
            if (k <= 0f || b > 0f || b * b < k) return false;
            t = -b - Mathf.Sqrt(b * b - k);
            n = (o + d * t - c).normalized;
            return true;
        }
        Vector3 lo = Local(o), ld = Quaternion.Inverse(q) * d;
        float near = float.NegativeInfinity, far = float.PositiveInfinity;
        int a = 0;
        for (int i = 0; i < 3; i++)
        {
            float e = h[i] + rr;
            if (Mathf.Abs(ld[i]) < 1e-8f)
            {
                if (Mathf.Abs(lo[i]) > e) return false;
                continue;
            }
            float t1 = (-e - lo[i]) / ld[i], t2 = (e - lo[i]) / ld[i];
            if (t1 > t2)
            {
                float s = t1;
                t1 = t2;
                t2 = s;
            }
            if (t1 > near)
            {
                near = t1;
                a = i;
            }
            far = Mathf.Min(far, t2);
        }
        if (near < 0f || near > far) return false;
        t = near;
        Vector3 ln = Vector3.zero;
        ln[a] = ld[a] > 0f ? -1f : 1f;
        n = q * ln;
        return true;
    }

    // Whether a and b touch (within the contact offset); n is the unit normal from b toward a.
    public static bool Touch(ColliderShape a, ColliderShape b, out Vector3 n)
    {
        n = Vector3.up;
        float ra = a.box ? a.h.magnitude : a.r, rb = b.box ? b.h.magnitude : b.r;
        if ((a.c - b.c).magnitude > ra + rb + Contact) return false;
        if (!a.box || !b.box)
        {
            ColliderShape s = a.box ? b : a, o = a.box ? a : b;
            Vector3 d = s.c - o.ClosestPoint(s.c);
            float m = d.magnitude;
            if (m > s.r + Contact) return false;
            n = m > 1e-6f ? d / m : o.InsideNormal(s.c);
            if (a.box) n = -n;
            return true;
        }
        // Separating axes: 3 faces of each box and the 9 edge crosses; the normal is the face of least depth.
        Vector3[] axes = new Vector3[15];
        for (int i = 0; i < 3; i++)
        {
            axes[i] = a.Axis(i);
            axes[i + 3] = b.Axis(i);
        }
        for (int i = 0; i < 9; i++) axes[6 + i] = Vector3.Cross(axes[i / 3], axes[3 + i % 3]);
        float least = float.PositiveInfinity;
        for (int k = 0; k < 15; k++)
        {
            if (axes[k].sqrMagnitude < 1e-6f) continue;
            Vector3 l = axes[k].normalized;
            float dist = Vector3.Dot(a.c - b.c, l), depth = a.Extent(l) + b.Extent(l) - Mathf.Abs(dist);
            if (depth < -Contact) return false;
            if (k < 6 && depth < least)
            {
                least = depth;
                n = dist < 0f ? -l : l;
            }
        }
        return true;
    }
}

public abstract class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;

    internal abstract ColliderShape shape { get; }

    public Rigidbody attachedRigidbody
    {
        get
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody r = t.GetComponent<Rigidbody>();
                if (r != null) return r;
            }
            return null;
        }
    }

    public Bounds bounds
    {
        get
        {
            ColliderShape s = shape;
            return new Bounds(s.c, 2f * new Vector3(s.Extent(Vector3.right), s.Extent(Vector3.up), s.Extent(Vector3.forward)));
        }
    }

    public Vector3 ClosestPoint(Vector3 position) { return shape.ClosestPoint(position); }

    internal Vector3 scale
    {
        get
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }

    // worldSize: the box's full size along its local axes, in world units.
    internal ColliderShape Box(Vector3 center, Vector3 worldSize)
    {
        return new ColliderShape { box = true, c = transform.TransformPoint(center), q = transform.rotation, h = worldSize * 0.5f };
    }

    internal ColliderShape Ball(Vector3 center, float worldRadius)
    {
        return new ColliderShape { c = transform.TransformPoint(center), q = Quaternion.identity, r = worldRadius };
    }
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    internal override ColliderShape shape { get { return Box(center, Vector3.Scale(size, scale)); } }
}

public class SphereCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;

    internal override ColliderShape shape { get { Vector3 s = scale; return Ball(center, radius * Mathf.Max(s.x, s.y, s.z)); } }
}

public class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
    public float height = 2f;
    public int direction = 1; // 0 x, 1 y, 2 z

    internal override ColliderShape shape
    {
        get
        {
            Vector3 s = scale;
            float rs = 0f;
            for (int i = 0; i < 3; i++) if (i != direction) rs = Mathf.Max(rs, s[i]);
            Vector3 size = Vector3.one * (2f * radius * rs);
            size[direction] = Mathf.Max(height * s[direction], size[direction]);
            return Box(center, size);
        }
    }
}

public class MeshCollider : Collider
{
    public bool convex;

    internal override ColliderShape shape { get { return Box(Vector3.zero, scale); } }
}

public struct WheelHit
{
    public Vector3 point;
    public Vector3 normal;
    public Collider collider;
}

public class WheelCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
    public float suspensionDistance = 0.3f;
    public float motorTorque;
    public float brakeTorque;
    public float steerAngle;

    internal override ColliderShape shape { get { return Ball(center, radius); } }

    public bool isGrounded { get { WheelHit h; return GetGroundHit(out h); } }

    // A ray down from the wheel centre over radius + suspension, ignoring its own body's colliders.
    public bool GetGroundHit(out WheelHit hit)
    {
        hit = new WheelHit();
        RaycastHit r;
        Rigidbody own = attachedRigidbody;
        if (!Physics.Cast(transform.TransformPoint(center), -transform.up, 0f, radius + suspensionDistance,
            Physics.AllLayers, QueryTriggerInteraction.Ignore, out r, own))
        {
            return false;
        }
        hit = new WheelHit { point = r.point, normal = r.normal, collider = r.collider };
        return true;
    }

    // The wheel rests on the ground it hits, else hangs at full suspension; turned by steerAngle.
    public void GetWorldPose(out Vector3 pos, out Quaternion quat)
    {
        WheelHit h;
        Vector3 c = transform.TransformPoint(center), up = transform.up;
        pos = GetGroundHit(out h) ? c - up * Mathf.Max(0f, Vector3.Dot(c - h.point, up) - radius) : c - up * suspensionDistance;
        quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
    }

    public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }
}
