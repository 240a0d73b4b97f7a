// Stand-in for UnityEngine's Physics (Unity cannot be had here): no solver. Each fixed step moves the
// bodies by their velocity and sends trigger/collision messages for touching colliders; queries test
// the enabled colliders as plain world shapes (Colliders.cs), nearest hit first.
using System.Collections.Generic;

namespace UnityEngine;

public enum QueryTriggerInteraction
{
    UseGlobal,
    Ignore,
    Collide
}

public struct RaycastHit
{
    public Vector3 point { get; set; }
    public Vector3 normal { get; set; }
    public float distance { get; set; }
    public Collider collider { get; internal set; }
    public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

    public Transform transform
    {
        get
        {
            Rigidbody r = rigidbody;
            return r != null ? r.transform : collider != null ? collider.transform : null;
        }
    }
}

public static class Physics
{
    public const int IgnoreRaycastLayer = 1 << 2;
    public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
    public const int AllLayers = -1;
    const float Inf = float.PositiveInfinity;
    const QueryTriggerInteraction Global = QueryTriggerInteraction.UseGlobal;

    public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    public static bool queriesHitTriggers = true;

    class Pair
    {
        public Collider a, b;
        public ColliderShape sa, sb;
        public bool trigger;
    }

    static Dictionary<(int, int), Pair> pairs = new Dictionary<(int, int), Pair>();

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        RaycastHit hit;
        return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
    }

    public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        RaycastHit hit;
        return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
    }

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
    }

    // Swept sphere, taken as a ray against each shape grown by the radius.
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        return Cast(origin, direction, Mathf.Max(0f, radius), maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
    }

    public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        RaycastHit hit;
        return Cast(ray.origin, ray.direction, Mathf.Max(0f, radius), maxDistance, layerMask, queryTriggerInteraction, out hit);
    }

    public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        RaycastHit hit;
        return Cast(start, end - start, 0f, (end - start).magnitude, layerMask, queryTriggerInteraction, out hit);
    }

    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
    {
        return Cast(start, end - start, 0f, (end - start).magnitude, layerMask, queryTriggerInteraction, out hitInfo);
    }

    // Enabled colliders of live scene objects in the mask, triggers as the query asks.
    static IEnumerable<Collider> Live(int mask, QueryTriggerInteraction q)
    {
        bool triggers = q == QueryTriggerInteraction.Collide || q == Global && queriesHitTriggers;
        foreach (Collider c in Object.FindObjectsOfType<Collider>())
        {
            if (c.enabled && (mask & 1 << c.gameObject.layer) != 0 && (triggers || !c.isTrigger)) yield return c;
        }
    }

    // Nearest hit of a ray (rr 0) or swept sphere (radius rr); colliders of the body skip are ignored.
    internal static bool Cast(Vector3 origin, Vector3 direction, float rr, float maxDistance, int mask, QueryTriggerInteraction q, out RaycastHit hit, Rigidbody skip = null)
    {
        hit = new RaycastHit();
        bool found = false;
        if (direction.sqrMagnitude == 0f) return false;
        direction = direction.normalized;
        foreach (Collider c in Live(mask, q))
        {
            float t;
            Vector3 n;
            if (c.shape.Ray(origin, direction, rr, out t, out n) && t <= maxDistance && (!found || t < hit.distance)
                && (skip == null || c.attachedRigidbody != skip))
            {
                found = true;
                hit = new RaycastHit { point = origin + direction * t - n * rr, normal = n, distance = t, collider = c };
            }
        }
        return found;
    }

    // Called once per fixed step after FixedUpdate: move the bodies, then find the touching pairs
    // (a body's colliders against every other collider) and send Enter, Stay and Exit messages.
    internal static void Simulate(float step)
    {
        foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
        {
            if (!body.isKinematic) body.Step(step);
        }
        List<Collider> cols = new List<Collider>();
        List<ColliderShape> shapes = new List<ColliderShape>();
        List<Rigidbody> bodies = new List<Rigidbody>();
        foreach (Collider c in Object.FindObjectsOfType<Collider>())
        {
            if (!c.enabled) continue;
            cols.Add(c);
            shapes.Add(c.shape);
            bodies.Add(c.attachedRigidbody);
        }
        Dictionary<(int, int), Pair> now = new Dictionary<(int, int), Pair>();
        for (int i = 0; i < cols.Count; i++)
        {
            if (bodies[i] == null) continue;
            for (int j = 0; j < cols.Count; j++)
            {
                Rigidbody bi = bodies[i], bj = bodies[j];
                Collider a = cols[i], b = cols[j];
                bool trigger = a.isTrigger || b.isTrigger;
                Vector3 n;
                if (bi == bj || bj != null && j < i
                    || !trigger && bi.isKinematic && (bj == null || bj.isKinematic)
                    || !ColliderShape.Touch(shapes[i], shapes[j], out n))
                {
                    continue;
                }
                int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                now[ia < ib ? (ia, ib) : (ib, ia)] = new Pair { a = a, b = b, sa = shapes[i], sb = shapes[j], trigger = trigger };
            }
        }
        Dictionary<(int, int), Pair> before = pairs;
        pairs = now;
        foreach (KeyValuePair<(int, int), Pair> p in now)
        {
            Dispatch(p.Value, before.ContainsKey(p.Key) ? "Stay" : "Enter");
        }
        foreach (KeyValuePair<(int, int), Pair> p in before)
        {
            if (!now.ContainsKey(p.Key)) Dispatch(p.Value, "Exit");
        }
    }

    static bool Live(Collider c)
    {
        return c != null && c.enabled && c.gameObject.activeInHierarchy;
    }

    internal static void ResetWorld()
    {
        pairs.Clear();
    }

    // A pair with a collider destroyed, deactivated or disabled, also by an earlier message of this
    // step, gets nothing: as in Unity, no Exit either.
    static void Dispatch(Pair p, string phase)
    {
        if (!Live(p.a) || !Live(p.b)) return;
        Send(p.a, p.b, p.sa, p.sb, p.trigger, phase);
        Send(p.b, p.a, p.sb, p.sa, p.trigger, phase);
    }

    // To the GameObject of self and, if different, of its body; a destroyed or inactive side gets nothing.
    static void Send(Collider self, Collider other, ColliderShape ss, ColliderShape so, bool trigger, string phase)
    {
        if (self == null || !self.gameObject.activeInHierarchy) return;
        object arg = trigger ? other : Contact(self, other, ss, so, phase == "Exit");
        string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
        GameObject g = self.gameObject;
        g.SendMessage(message, arg);
        Rigidbody r = self.attachedRigidbody;
        if (r != null && r.gameObject != g) r.gameObject.SendMessage(message, arg);
    }

    // The collision from self's side: the other's collider and body, one contact (none on exit) on the
    // other shape nearest self's centre, normal toward self, and the impulse that stops the approach.
    static Collision Contact(Collider self, Collider other, ColliderShape ss, ColliderShape so, bool exit)
    {
        Rigidbody rs = self.attachedRigidbody, ro = other != null ? other.attachedRigidbody : null;
        Vector3 v = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero);
        Collision c = new Collision { collider = other, rigidbody = ro, relativeVelocity = v, contacts = new ContactPoint[0] };
        if (exit) return c;
        Vector3 n;
        ColliderShape.Touch(ss, so, out n);
        c.contacts = new ContactPoint[] { new ContactPoint { point = so.ClosestPoint(ss.c), normal = n, thisCollider = self, otherCollider = other } };
        float approach = Vector3.Dot(v, n), inverseMass = InverseMass(rs) + InverseMass(ro);
        if (approach < 0f && inverseMass > 0f) c.impulse = n * (-approach / inverseMass);
        return c;
    }

    static float InverseMass(Rigidbody r)
    {
        return r == null || r.isKinematic ? 0f : 1f / r.mass;
    }
}
