/*
 * A pedestrian walks a looping or back-and-forth route of waypoints and sidesteps the player or
 * hazards. WPedProperties holds tuning and references, WPedAnim drives the Animator parameters,
 * and WPedestrian runs a three-state machine in FixedUpdate: moving toward goal.center, dodging
 * sideways, or standing. A trigger contact starts a dodge and saves the pose in retrace. When the
 * dodge ends, a timer runs in Stand, then the pedestrian walks back to the retrace point and from
 * there resumes the waypoint it was heading to.
 */
using UnityEngine;

[System.Serializable]
public class WPedProperties
{
    public bool tank;
    public float walkSpeed;
    public float dodgeSpeed;
    public bool backAndForth;
    public bool teleport;
    public int startAt;
    public CapsuleCollider collider;
    public LayerMask collideWith;
    public WSoundEffect voice;
    public AudioSource audio;
}
[System.Serializable]
public class WPedAnim
{
    public Animator model;

    public enum WPedType {standard, armsCrossed, againstWall1, againstWall2, againstBarrier1, againstBarrier2, sitting1, sitting2, sitting3}
    public WPedType type;
    [Range(-1.01f, 1.01f)]
    public float age;
    [Range(-1.01f, 1.01f)]
    public float gender;
    public bool mirror;
    [HideInInspector]
    public bool walking;
    [HideInInspector]
    public float walk;

    /// <summary>
    /// Clearing a pending Dodge trigger before firing Reset keeps a queued dodge from playing after
    /// the reset.
    /// </summary>
    public void Init(string name)
    {
        if(model != null)
        {
            model.SetFloat("Age", age);
            model.SetFloat("Gender", gender);
            // The enum's order fixes the integer sent, e.g. sitting1 is 6.
            model.SetInteger("Type", (int)type);
            model.SetBool("Mirror", mirror);
            model.SetBool("Walk", walking);
            model.ResetTrigger("Triggers/Dodge");
            model.SetTrigger("Triggers/Reset");
        }
        else
        {
            Debug.Log("Pedestrian '" + name + "' has no Animator component assigned.");
        }
    }

    /// <summary>
    /// Eases "Move" toward speed by the fraction delta per call; e.g. from 0 toward 3 with delta
    /// 0.1 gives 0.3. A delta of 1 sets it at once, which Dodge and Stop use to halt.
    /// </summary>
    public void Walk(float speed, float delta = 0.1f)
    {
        speed = Mathf.Lerp(model.GetFloat("Move"), speed, delta);
        model.SetFloat("Move", speed);
    }

    /// <summary>
    /// dir is the sideways part of the dodge direction in the pedestrian's local space, so its sign
    /// picks the side.
    /// </summary>
    public void Dodge(bool dodge = true, float dir = 0.0f)
    {
        if(dodge)
        {
            model.SetTrigger("Triggers/Dodge");
            model.SetFloat("Dodge", dir);
        }
        else
        {
            model.ResetTrigger("Triggers/Dodge");
        }
    }
}

public class WPedestrian : MonoBehaviour
{
    public Transform[] path;
    public WPedProperties properties;
    public WPedAnim anim;

    /// <summary>
    /// State codes for FixedUpdate's switch; any value other than moving or dodging runs Stand.
    /// </summary>
    private const int s_standing = 0;
    private const int s_moving = 100;
    private const int s_dodging = 1000;
    private int state;
    private int waypoint;
    private float speed;
    /// <summary>
    /// Target that speed eases toward by 5 percent each fixed step.
    /// </summary>
    private float tSpeed;
    private bool back;

    private WVelocity diff;
    private float slopeFactor;
    /// <summary>
    /// -1 means no return is pending; Stop(true) sets it to 1 to start the wait before walking
    /// back.
    /// </summary>
    private float retraceTimer = -1.0f;

    /// <summary>
    /// Only its center is used, as the point currently walked or slid to.
    /// </summary>
    private Bounds goal;
    private Transform tf;
    private Transform nextPoint;
    /// <summary>
    /// Pose saved when a dodge starts: its position is where the pedestrian walks back to, its
    /// forward the facing taken on a plain Stop.
    /// </summary>
    private WTransform retrace;

    /// <summary>
    /// With fewer than two waypoints the pedestrian stays where placed, standing, since state
    /// starts at 0.
    /// </summary>
    void Awake()
    {
        tf = transform;
        retrace = new WTransform(tf);
        goal = new Bounds(tf.position, Vector3.one);
        diff = new WVelocity(Vector3.forward);

        // Gives a tank the tag that OnTriggerEnter treats as a hazard for colliders without a
        // rigidbody.
        if (properties.tank)
        {
            tag = "Hazard";
        }
        // Path initialization
        if(path.Length > 1)
        {
            // An out-of-range startAt is clamped, e.g. 7 on a five-point path becomes 4. The
            // pedestrian is then placed on that waypoint, so the first Walk finds it already there
            // and moves on to the next one.
            properties.startAt = Mathf.Clamp(properties.startAt, 0, path.Length - 1);
            waypoint = properties.startAt;
            tf.position = path[waypoint].position;
            Diff();
            anim.walking = true;
        }
        // Animation initialization
        anim.Init(name);
    }

    void FixedUpdate()
    {
        switch(state)
        {
            case(s_dodging):
                Evade();
                break;
            case(s_moving):
                Walk();
                break;
            default:
                Stand();
                break;
        }
        speed = Mathf.Lerp(speed, tSpeed, 0.05f); // Accelerating or decelerating.
    }

    void Walk()
    {
        tSpeed = properties.walkSpeed; // Set target speed to normal.
        // Speed drops on steep legs: a direction with y of 0.5 gives slopeFactor 0.6.
        float dist = speed * slopeFactor;
        tf.forward = Vector3.Lerp(tf.forward, diff.dir, 0.1f);
        // dist/60 spreads dist as units per second over 60 steps. The exact equality check below
        // works because MoveTowards returns the target itself once it is within reach.
        tf.position = Vector3.MoveTowards(tf.position, goal.center, dist/60);
        anim.Walk(dist);
        // Reaching the target exactly is what moves the pedestrian on to the next waypoint. Reaching
        // the retrace point after a dodge sends it on to the waypoint it was walking to.
        if(tf.position == goal.center)
        {
            if(nextPoint != null && tf.position != nextPoint.position) Diff();
            else ChangeWaypoint();
        }
    }

    /// <summary>
    /// Faces the threat, then keeps only the part of the direction to it along the threat's right
    /// axis, so the sidestep crosses the threat's path. The goal is placed the other way along that
    /// direction, scaled by half of dodgeSpeed.
    /// </summary>
    void Dodge(Transform player)
    {
        // Only pedestrians on a path save a pose to return to; otherwise retrace keeps the pose
        // from Awake.
        if (path.Length > 1) retrace.Update(tf);
        anim.Walk(0.0f, 1.0f);
        state = s_dodging;
        diff.Update(player.position - tf.position);
        tf.forward = WGame.Flatten(player.position - tf.position);
        diff.Update(player.right * Vector3.Dot(diff.dir, player.right));
        anim.walking = true;
        anim.Dodge(true, tf.InverseTransformVector(diff.dir).x);
        goal.center = tf.position - diff.dir * properties.dodgeSpeed * 0.5f;
        WAudio.PlaySound(properties.voice, properties.audio);
    }

    /// <summary>
    /// fromEvade ends a dodge and arms the return timer. Otherwise the route has ended, so the
    /// pedestrian takes the saved facing and goes idle through a fresh Init.
    /// </summary>
    void Stop(bool fromEvade = false)
    {
        anim.Walk(0.0f, 1.0f);
        state = s_standing;

        if(fromEvade)
        {
            anim.Dodge(false, 0.0f);
            retraceTimer = 1.0f;
        }
        else
        {
            tf.forward = retrace.forward;
            anim.walking = false;
            anim.Init(name);
        }
    }

    void Stand()
    {
        // Counts the timer down with WGame.Countdown; at zero or below it clears it to -1 and
        // walks back to the retrace point.
        if(retraceTimer != -1.0f)
        {
            retraceTimer = WGame.Countdown(retraceTimer, 5f);
            if(retraceTimer <= 0.0f)
            {
                retraceTimer = -1.0f;
                Diff(true);
            }
        }
    }

    /// <summary>
    /// Casts down and toward the dodge side from the capsule center, one body height long. A hit
    /// whose normal is over 0.5 in y (ground under 60 degrees) snaps the goal to that height and
    /// slides toward it by dodgeSpeed/60. With no such ground, the goal is pulled back toward the
    /// pedestrian, so a dodge over a drop shrinks until it ends in place.
    /// </summary>
    void Evade()
    {
        CapsuleCollider body = properties.collider;
        Ray ray;
        RaycastHit hit;
        float step = properties.dodgeSpeed / 60;
        float range = body.height;
        Vector3 center = body.bounds.center;
        ray = new Ray(center, (Vector3.down - diff.dir) * range);
        Debug.DrawRay(ray.origin, ray.direction * range, Color.green);
        bool dropCheck = true;
        if (Physics.Raycast(ray, out hit, range, properties.collideWith))
        {
            if (hit.normal.y > 0.5f)
            {
                dropCheck = false;
                goal.center = new Vector3(goal.center.x, hit.point.y, goal.center.z);
                tf.position = Vector3.MoveTowards(tf.position, goal.center, step);
            }
        }
        if (dropCheck)
        {
            goal.center = Vector3.MoveTowards(goal.center, tf.position, step);
        }
        // Both branches reach the goal through MoveTowards, so exact equality ends the dodge.
        if (tf.position == goal.center)
        {
            Stop(true);
        }
    }

    /// <summary>
    /// Targets the retrace position when walkBack is set or there is no path; otherwise it targets
    /// the current waypoint, stored in nextPoint so Walk can tell a return point from a waypoint.
    /// </summary>
    void Diff(bool walkBack = false)
    {
        Vector3 target = retrace.position;

        if (!walkBack && path.Length > 1)
        {
            nextPoint = path[waypoint];
            target = nextPoint.position;
        }

        diff.Update(target - tf.position);
        // The height part of the direction is dropped right after slopeFactor is set, so movement stays
        // flat.
        slopeFactor = 1 - Mathf.Abs(diff.dir.y) * 0.8f; // Normalize diff in terms of speed. 80 percent of dir.y is used.
        diff.Update(WGame.Flatten(diff.raw));
        goal.center = target;
        state = s_moving;
    }
    // Change direction
    void ChangeWaypoint()
    {
        if (path.Length > 1)
        {
            if (properties.backAndForth)
            {
                // The direction flips at either end, e.g. on a three-point path the order is 0, 1,
                // 2, 1, 0, 1.
                if (waypoint + 1 == path.Length) back = true;
                if (waypoint == 0) back = false;
                if (back) waypoint--;
                else waypoint++;
            }
            else if (waypoint + 1 == path.Length)
            {
                // A loop goes from the last point to 0, jumping there when teleport is set instead
                // of walking.
                waypoint = 0;
                if (properties.teleport) tf.position = path[waypoint].position;
            }
            else
            {
                waypoint++;
            }
            Diff();
        }
        else Stop();
    }

    void OnTriggerEnter(Collider other)
    {
        // Contacts are ignored while dodging. A collider on a rigidbody starts a dodge only if
        // that rigidbody is tagged Player, and one without a rigidbody only if it is tagged
        // Hazard.
        if(state != s_dodging)
        {
            if(other.attachedRigidbody != null)
            {
                if (other.attachedRigidbody.tag == "Player")
                    Dodge(other.attachedRigidbody.transform);
            }
            else if (other.tag == "Hazard")
                Dodge(other.transform);
        }
    }

    void OnEnable()
    {
        anim.Init(name); // If game object returns to active from inactive, animation is reset.
    }
}
