/*
 * Animates a wheeled vehicle from its own frame-to-frame motion and turns it to face its velocity.
 * Each physics step, WVehicle measures local velocity and turn against the stored previous
 * transform. WPVehProperties turns those values into wheel steering, wheel positions and body
 * tilt. When called, Drive eases speed toward a target, brakes when a sphere cast ahead hits a
 * brake layer, tags the hazard collider at high speed and adjusts engine pitch. Brake and Stand
 * form a small state machine: stopping sets a timer, and counting it down returns the vehicle to
 * driving.
 */
using UnityEngine;

[System.Serializable]
public class WPVehProperties
{
public float speed;
public Transform body;
public CapsuleCollider capsule;
public LayerMask brakeAt;
public Collider hazardCollider;
public AudioSource engine;
public float enginePitch;

public Transform[] wheels;
public WheelCollider[] wheelCols;
/// <summary>
/// Matched to wheels and wheelCols by index, so all three arrays need the same length.
/// </summary>
public bool[] steerable;

public float rollFactor = 1.0f;
public float steerFactor = 1.0f;

public float rollClamp   = 22.5f;
public float steerClamp  = 60.0f;

public float pathSmoothing = 0.25f;
public float crashSpeed    = 4.0f;

public void Wheels(float angVel)
{
// Entries start at zero, so wheels that cannot steer ease back toward straight ahead.
float[] steerings = new float[wheels.Length];

for(int i=0;i < wheels.Length;i ++)
{
   if(steerable[i]) // apply steering
   {
     // For example, angVel 0.5 with steerFactor 1 gives 45 degrees, which is inside the default
     // 60-degree clamp.
     float steer = angVel * 90.0f * steerFactor;
     steerings[i] = Mathf.Clamp(steer,-steerClamp,steerClamp);
   }

   Vector3 wheelPosition;
   Quaternion wheelRotation;
   wheelCols[i].GetWorldPose(out wheelPosition,out wheelRotation);

   wheels[i].position = wheelPosition; // apply positions

   // Only the yaw is kept; x and z are reset to zero, and yaw moves pathSmoothing of the way
   // toward the target on each call.
   wheels[i].localEulerAngles = Vector3.up * 
   Mathf.LerpAngle(wheels[i].localEulerAngles.y,steerings[i],pathSmoothing);
}
}

public void Swing(Vector3 vel)
{
float torsoPitch = Mathf.Clamp(-vel.z * 90.0f * rollFactor,
                               -rollClamp, rollClamp);
float torsoRoll  = Mathf.Clamp(vel.x * 90.0f * rollFactor,
                               -rollClamp,rollClamp);

Vector3 targetEulers = new Vector3(torsoPitch,0,torsoRoll);

body.localEulerAngles = new Vector3(
Mathf.LerpAngle(body.localEulerAngles.x,targetEulers.x,pathSmoothing),
Mathf.LerpAngle(body.localEulerAngles.y,targetEulers.y,pathSmoothing),
Mathf.LerpAngle(body.localEulerAngles.z,targetEulers.z,pathSmoothing)
);

}

}

public class WVehicle : MonoBehaviour
{
public WPVehProperties properties;

[HideInInspector] public float speed;
[HideInInspector] public float tSpeed;
[HideInInspector] public int aSpeed;

[HideInInspector] public int state;
/// <summary>
/// State codes held in state; Drive targets full speed only for s_driving.
/// </summary>
[HideInInspector] public const int s_driving = 0;
[HideInInspector] public const int s_braking = 50;
[HideInInspector] public const int s_stopped = 100;

[HideInInspector] public Transform tf;
[HideInInspector] public Vector3 vel;
[HideInInspector] public Vector3 aVel;
[HideInInspector] public Vector3 oneFrameVel;
[HideInInspector] public Vector3 accel;

[HideInInspector] public float brakeTimer;
public bool alignWithVel = true;

[HideInInspector] public WTransform oneFrameAgo;

/// <summary>
/// Animate must run first, because Align uses the vel it has just computed, converted back to world
/// space.
/// </summary>
public virtual void FixedUpdate()
{
  Animate();

  if(alignWithVel)
     Align(transform.TransformVector(vel));
}

public virtual void Awake()
{
  Init();
}

public virtual void Init()
{
  tf  = transform;

  // oneFrameAgo must exist before Animate reads it, which is why Init runs from Awake.
  oneFrameAgo = new WTransform(tf);
}

void OnEnable()
{
   if(properties.engine)
      properties.engine.enabled = true;
}

void OnDisable()
{
   if(properties.engine)
         properties.engine.enabled = false;
}

Vector3 targetForward;

public virtual void Animate()
{
  // find the relative velocities
  vel = transform.InverseTransformVector(tf.position - oneFrameAgo.position);
  // The change in the forward vector between frames gives the turn, and its x component is used as
  // the steering input.
  aVel = transform.InverseTransformVector(tf.forward - oneFrameAgo.forward);

  // find the change in relative velocities
  Vector3 frameAccel = vel - oneFrameVel + Vector3.right * (aVel.x * vel.z);

  // smooth over in time
  accel = Vector3.Lerp(accel,frameAccel,0.1f);

  // remap vel based on max speed
  float velMotionAmt = Mathf.Lerp(0.01f,vel.sqrMagnitude,vel.sqrMagnitude / 0.01f);

  // velMotionAmt equals vel.sqrMagnitude once that reaches 0.01 and blends toward 0.01 below it;
  // sqrMagnitude 0.005 gives 0.0075, and a value of zero gives 0.01, so the division never divides
  // by zero.
  properties.Wheels(aVel.x / velMotionAmt);
  properties.Swing(accel * velMotionAmt*60.0f);

  // The current frame is stored last, so the next step differences against this one.
  oneFrameVel = vel;
  oneFrameAgo.Update(tf);
}

public virtual void Drive()
{
  switch(state)
  {
   case s_driving:
     // Only the driving state aims for full speed; every other state aims for zero and runs the
     // brake countdown.
     tSpeed = properties.speed;
    break;

   default:
     tSpeed = 0.0f;
     Stand();
    break;
  }

  // speed closes 5% of the gap to tSpeed on each call.
  speed = Mathf.Lerp(speed,tSpeed,0.05f);

  // determine whether to stop

  CapsuleCollider capsule = properties.capsule;
  // The cast starts at the capsule, points along its forward direction and reaches one capsule
  // height; trigger colliders also count as hits.
  Ray ray = new Ray(capsule.transform.position,
  capsule.transform.forward * capsule.height);

  Debug.DrawRay(ray.origin,ray.direction, Color.cyan);

  if(Physics.SphereCast(ray, capsule.radius, capsule.height, 
     properties.brakeAt, QueryTriggerInteraction.Collide))
    Brake();
  
  // determine hazard 

  if(state == s_driving && vel.sqrMagnitude * WGame.DeltaTimesSixty() * 60.0f > 
     properties.crashSpeed * properties.crashSpeed)
     properties.hazardCollider.tag = "Hazard";
  else
     properties.hazardCollider.tag = "Untagged";

  // engine stuff

  float targetPitch = Mathf.Lerp(1.0f,properties.enginePitch,vel.sqrMagnitude);

  // Lerp clamps its factor, so a sqrMagnitude of 1 or more gives the full enginePitch and a
  // standstill gives pitch 1.
  if(properties.engine)
     properties.engine.pitch = Mathf.Lerp(properties.engine.pitch,targetPitch,
        properties.pathSmoothing);

}

void Brake()
{
  // A brake restarts the countdown from 1, even if one is already running.
  state = s_stopped;
  brakeTimer = 1.0f;
}

public void Stand()
{
  // -1 marks no braking in progress; the timer falls one unit every 0.5 seconds until it reaches
  // zero.
  if(brakeTimer != -1.0f)
  {
    brakeTimer = WGame.Countdown(brakeTimer, 0.5f);
    if(brakeTimer <= 0.0f) // stopping was a success -- go back to full speed
    {
      // Setting -1 stops the countdown until the next Brake.
      brakeTimer = -1.0f;
      state = s_driving;
    }
  }

  // A vehicle that is not driving never counts as a hazard.
  properties.hazardCollider.tag = "Untagged";
}

public void Align(Vector3 dir)
{
  // Only wheels that are touching the ground add to the average.
  int groundCount = 0;
  Vector3 normal = Vector3.zero;
  Vector3 contactPoint = Vector3.zero;

  // find the average ground normal between the wheels
  foreach(WheelCollider wheel in properties.wheelCols)
  {

    WheelHit info;
    if(wheel.GetGroundHit(out info))
    {
      ++ groundCount;
      normal    += info.normal;
      contactPoint += info.point;
    }
  
  }

  Vector3 target;

  if(groundCount > 0) // reconcile the average
  {
    // For example, two grounded wheels with normals (0,1,0) and (0,0.8,0.6) average to
    // (0,0.9,0.3).
    normal    *= 1.0f / groundCount;
    contactPoint *= 1.0f / groundCount;

   // the wheels are on the same plane
   target = Vector3.ProjectOnPlane(dir,normal);

  }else
   target = dir; // otherwise, we're in the air

  Debug.DrawLine(transform.position, transform.position + dir, Color.red);

  // Turns forward by pathSmoothing of the remaining gap on each call, so alignment is gradual.
  transform.forward = Vector3.Lerp(transform.forward,target,
                      properties.pathSmoothing);
}

void OnTriggerEnter(Collider other)
{
 // Tests the other object's layer bit against the mask; layer 8 checks bit value 256.
 if((properties.brakeAt.value & 1 << other.gameObject.layer) > 0)
 {
   // Scales speed by the negated local forward velocity; a vel.z of 0.2 multiplies speed by -0.2,
   // which flips its sign.
   speed *= -vel.z;
 }
}

}
