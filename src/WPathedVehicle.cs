/*
 * A vehicle driven with an Animator: each fixed step runs the base Drive, writes speed to the
 * "Speed" parameter before the base Animate, and can align with velocity turned into world space.
 * Without an Animator, Awake disables the component; otherwise Init starts the current state at
 * startAt, a 0 to 1 fraction of its length.
 */
using UnityEngine;

public class WPathedVehicle : WVehicle
{
    [Range(0f, 1f)]
    public float startAt;
    public bool teleport;

    private Animator anim;
    private AnimatorStateInfo animState;

    public override void FixedUpdate()
    {
        Drive();
        Animate();
        if (alignWithVel)
        {
            Align(transform.TransformVector(vel));
        }
    }

    public override void Awake()
    {
        anim = GetComponent<Animator>();
        if (anim == null)
        {
            enabled = false;
            return;
        }
        Init();
    }
    public override void Animate()
    {
        anim.SetFloat(aSpeed, speed);
        base.Animate();
    }
    public override void Init()
    {
        tf = transform;
        oneFrameAgo = new WTransform(tf);
        // Scootching the animation to start at the desired point.
        animState = anim.GetCurrentAnimatorStateInfo(0);
        anim.Play(animState.shortNameHash, 0, startAt);
        aSpeed = Animator.StringToHash("Speed");
    }
}
