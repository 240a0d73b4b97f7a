/*
 * Guards a spawn point and chases a Player-tagged WRider that enters its trigger, moving by
 * NavMeshAgent. Each physics step runs exactly one state, with tired first, then chase, then
 * return to spawn. Touching the target grabs it and separating throws the mook off. Chasing drains
 * energy until it tires, and recovery clears the target. Update turns this state into Animator
 * parameters, and OnAnimatorIK places the hands on the target's grab points.
 */
using UnityEngine;
using UnityEngine.AI;

public class WMook : MonoBehaviour
{
    public Animator anim;
    public CapsuleCollider col;
    public Collider sight;
    public AudioSource mouth;
    public WSoundEffect yells;
    private Vector3 basePos;
    private Quaternion baseRot;

    public NavMeshAgent nav;
    public float speed = 2;
    public float baseEnergy = 10;
    public float energy = 10;
    public float recoveryMul = 1;

    public WRider target;
    public bool grab;
    private bool tired;

    private float chase;

    private Transform tf;
    void Awake()
    {
        tf = transform;
        basePos = transform.position;
        baseRot = transform.rotation;
    }
    void Update()
    {
        AnimUpdate();
    }
    void AnimUpdate()
    {
        // Speeds of 1 unit/s or more count as full chase; the value moves 10% toward it each
        // frame.
        chase = Mathf.Lerp(chase, Mathf.Clamp01(nav.velocity.sqrMagnitude), 0.1f);
        anim.SetFloat("Energy", energy / baseEnergy);
        anim.SetFloat("Chase", chase);
        anim.SetBool("Grab", grab);
        if (target != null)
            anim.SetFloat("Distance", (target.transform.position - tf.position).sqrMagnitude / 256);
    }
    /// <summary>
    /// Also reached from WMookAnim, which passes layer 0; the layer is not used.
    /// </summary>
    public void OnAnimatorIK(int layer)
    {
        if (grab && target != null)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, .8f);
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, .8f);
            anim.SetIKHintPositionWeight(AvatarIKHint.LeftKnee, .5f);
            anim.SetIKHintPositionWeight(AvatarIKHint.RightKnee, .5f);
            // The target's anim must have at least four grabPoints: two hands, then two knees.
            anim.SetIKPosition(AvatarIKGoal.LeftHand, target.anim.grabPoints[0].position);
            anim.SetIKPosition(AvatarIKGoal.RightHand, target.anim.grabPoints[1].position);
            anim.SetIKHintPosition(AvatarIKHint.LeftKnee, target.anim.grabPoints[2].position);
            anim.SetIKHintPosition(AvatarIKHint.RightKnee, target.anim.grabPoints[3].position);
        } else
        {
            anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0);
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, 0); 
            anim.SetIKHintPositionWeight(AvatarIKHint.LeftKnee, 0);
            anim.SetIKHintPositionWeight(AvatarIKHint.RightKnee, 0);
        }
    }
    void FixedUpdate()
    {
        if (tired)
            Tired();
        else if (target != null)
            Chase();
        else
            ToSpawn();
    }
    void Chase()
    {
            nav.destination = target.transform.position;
        if (grab)
        {
            target.Grabbed(this);
        }
        // Drain scales with the squared share of top speed: at full speed it is 2 per second, so
        // the default 10 lasts 5 s; at half speed the share is 0.25, giving 0.5 per second.
        energy -= Time.fixedDeltaTime * (nav.velocity.sqrMagnitude / (nav.speed * nav.speed)) * 2;
        if (energy <= 0)
        {
            tired = true;
            // The sight collider stays disabled until energy is full again.
            sight.enabled = false;
        }
    }
    void ToSpawn()
    {
            nav.destination = basePos;
    }
    void Tired()
    {
        // recoveryMul per second: from 0 to the default 10 takes 10 s at 1, and from the half left
        // after ThrownOff it takes 5 s.
        energy += Time.fixedDeltaTime * recoveryMul;
        energy = Mathf.Clamp(energy, 0, baseEnergy);
        if (energy >= baseEnergy)
        {
            // Dropping the target sends it back to spawn until something spots it again.
            target = null;
            tired = false;
            sight.enabled = true;
        }    
    }
    void Grab()
    {
        grab = true;
        // Clears any pending Thrown trigger so it can't fire during the new grab.
        anim.ResetTrigger("Thrown");
    }
    public void ThrownOff()
    {
        if (grab)
        {
            // Zeroing the velocity halts the agent at the moment of the throw.
            nav.velocity = Vector3.zero;
            target.Grabbed(this, true);
            grab = false;
            tired = true;
            sight.enabled = false;
            energy = baseEnergy * 0.5f;
            anim.SetTrigger("Thrown");
        }
    }
    void S_Yell()
    {
        WAudio.PlayInterruptible(yells, mouth);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody != null && other.attachedRigidbody.tag == "Player")
        {
            WRider rider = other.attachedRigidbody.GetComponent<WRider>();
            if (rider != null)
            {
                Spot(rider);
            }
        }
    }
    void Spot(WRider rider)
    {
        // Spotted is only called for a new target, but the mook yells on every trigger entry.
        if (target != rider)
        {
            target = rider;
            rider.Spotted();
        }
        S_Yell();
    }
    void OnCollisionEnter(Collision other)
    {
        if (target != null)
        {
            if (other.rigidbody != null)
            {
                if (other.rigidbody.gameObject == target.gameObject)
                {
                    Grab();
                }
            }
        }
    }
    void OnCollisionExit(Collision other)
    {
        if (target != null)
        {
            if (other.rigidbody != null)
            {
                if (other.rigidbody.gameObject == target.gameObject)
                {
                    // Any separation from the target counts as being thrown off.
                    ThrownOff();
                }
            }
        }
    }
    public void Reset()
    {
        // A grab in progress is thrown off first (ThrownOff does nothing otherwise), so the rider
        // is released and no later rider is grabbed without contact.
        if (target != null) ThrownOff();
        target = null;
        // Warp moves the agent straight to the spawn without walking there.
        nav.Warp(basePos);
        transform.rotation = baseRot;
        energy = baseEnergy;
    }
}
