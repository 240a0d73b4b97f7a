/// <summary>
/// Attach me to a model if you intend to control its limbs using InverseKinematics.
/// </summary>
using UnityEngine;

/// <summary>
/// Overrides a model's head goal to make it look at an object whilst it is being interacted with.
/// </summary>
public class WIKLimb : MonoBehaviour {
    public UVEyes eyes;
    public WIKDriver limb;
    public Animator anim;
    Transform eyeTargetBase;
    float headTorsoBase;
    [Range(0,1)]
    public float headTorsoRatio = 0.3f;

    /// <summary>
    /// The original eye target and ratio are kept so Toggle(true) can restore the target.
    /// </summary>
    void Awake () {
        limb.anim = anim;
        eyeTargetBase = eyes.overrideTarget;
        headTorsoBase = eyes.headTorsoRatio;
        limb.Init();
    }
    
    public void Toggle (bool on) {
        limb.enabled = on;
        eyes.overrideTarget = WGame.BoolFork(on, limb.target, eyeTargetBase);
    }
    
    /// <summary>
    /// Unity only calls this when IK Pass is enabled on an Animator layer.
    /// </summary>
    void OnAnimatorIK () {
        if (limb.enabled && limb.target) {
            eyes.overrideTarget = limb.target;
            limb.Grab(limb.target);
            eyes.SetWeight(WGame.BoolFork(limb.enabled, headTorsoBase, headTorsoRatio));
        }
    }
}

[System.Serializable]
/// <summary>
/// Manages Unity's built-in inverse kinematic controllers for humanoid models.
/// </summary>
public class WIKDriver {
    [Range(0,360)]
    public float cone = 180;
    [Range(0,1)]
    public float beaconWeight = 1;
    [HideInInspector]public Animator anim;
    public bool enabled;
    public Transform target;
    AvatarIKGoal[] limbs = {AvatarIKGoal.LeftHand, AvatarIKGoal.RightHand, AvatarIKGoal.LeftFoot, AvatarIKGoal.RightFoot};
    AvatarIKHint[] joints = {AvatarIKHint.LeftElbow, AvatarIKHint.RightElbow, AvatarIKHint.LeftKnee, AvatarIKHint.RightKnee};
    public AvatarIKGoal limb;
    AvatarIKHint joint;
    public Vector2 strength;
    Vector3 lerpPoint;
    public Transform jointBeacon;
    float weight;

    /// <summary>
    /// Finds the hint matching the chosen goal through the parallel limbs and joints arrays.
    /// </summary>
    public void Init () {
        for (int i = 0; i < 4; i++) {
            if (limb == limbs[i]) {
                joint = joints[i];
            }
        }
    }
    
    public void Grab (Transform tf) {
        Vector3 grabPoint = tf.position;
        Vector3 dir = grabPoint - anim.bodyPosition;
        Vector3 flatDir = WGame.Flatten(dir, tf);
        weight = Mathf.Clamp01(Vector3.Dot(tf.forward, flatDir)+cone/180f);
        // Moves strength.y of the remaining distance toward the target per IK pass to smooth the
        // reach.
        lerpPoint = Vector3.Lerp(lerpPoint, grabPoint, strength.y);
        grabPoint = lerpPoint;
        anim.SetIKPositionWeight(limb, weight);
        anim.SetIKPosition(limb, grabPoint);
        if (jointBeacon != null) {
            anim.SetIKHintPositionWeight(joint, weight*beaconWeight);
            anim.SetIKHintPosition(joint, jointBeacon.position);
        }
    }
}
