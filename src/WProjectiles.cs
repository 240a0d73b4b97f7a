/*
 * Pooled projectiles: on each enable a projectile schedules its lifetime, then after the next
 * physics step sets its velocity and turns its collider on. Entering a trigger on a layer in
 * collideWith explodes it. Its velocity is cancelled, an impact effect is taken from the pool, the
 * collider is turned off and any homing component is destroyed. After stayAfterExploding seconds
 * the object goes back to the pool. WProjectileHoming bends the velocity toward a locked target
 * each fixed step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WProjectileProperties
{
    public LayerMask collideWith;
    public bool ripper;
    public bool alwaysExplode;
    public float stayAfterExploding;
}
[System.Serializable]
public class WProjectileAttachments
{
    public WProjectileHoming homing;
}

public class WProjectile : MonoBehaviour
{
    public Rigidbody rigidBody;
    public Collider physical;
    public WEffect impact;
    public float speed;
    public float range;
    public WProjectileProperties properties;
    public WProjectileAttachments attachments;

    protected virtual void OnEnable()
    {
        // Lifetime is range over speed, e.g. 50 units at 25 per second lives 2 seconds; a speed of
        // zero or less uses range itself as seconds.
        float time = range;
        if (speed > 0) time = range / speed;
        LiveFor(time);
        StartCoroutine(Fire()); // Wait for fixed update coroutine
    }
    protected IEnumerator Fire()
    {
        yield return new WaitForFixedUpdate();
        rigidBody.velocity = transform.forward * speed;
        physical.enabled = true;
    }
    protected void LiveFor(float lifetime, bool destroy = false)
    {
        StartCoroutine(WGame.Live(gameObject, lifetime, destroy));
    }
    protected void Explode()
    {
        rigidBody.AddForce(-rigidBody.velocity, ForceMode.VelocityChange); // apply an opposite force to stop the project. Simulate Drag/Damping.
        if (impact != null)
        {
            WEffect wEffect = Unpool(impact, transform);
            wEffect.Play();
        }
        physical.enabled = false;
        // To stop the homing missle.
        if (attachments.homing != null)
        {
            // Only the component is destroyed, so the pooled object comes back without homing.
            Destroy(attachments.homing);
        }
        PoolIn(gameObject, properties.stayAfterExploding);
    }
    WEffect Unpool(WEffect effect, Transform tf)
    {
        return WGameStuff.pooling.Unpool(effect, tf);
    }

    private void PoolIn(GameObject subject, float seconds)
    {
        StartCoroutine(PoolInSeconds(subject, seconds));
    }

    private IEnumerator PoolInSeconds(GameObject subject, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Pool(subject);
    }
    private void Pool(GameObject subject)
    {
        WGameStuff.pooling.Pool(subject);
    }
    void OnTriggerEnter(Collider other)
    {
        // Tests the other object's layer bit in the mask, e.g. layer 8 checks 1 << 8 = 256.
        if ((properties.collideWith & (1 << other.gameObject.layer)) == (1 << other.gameObject.layer))
        {
            Explode();
        }
    }
}

public class WProjectileHoming : MonoBehaviour
{
    [Range(0f, 180f)]
    public float homingPower;
    public bool lockedOn;
    public Transform lockon;
    public WProjectile attachedTo;

    void FixedUpdate()
    {
        if(lockedOn)
        {
            Seek(lockon);
        }
    }

    /// <summary>
    /// Turns the current velocity toward the target by at most homingPower degrees per fixed step.
    /// A maxMagnitudeDelta of 0 keeps its length, and the difference is applied as an instant
    /// velocity change.
    /// </summary>
    void Seek(Transform target)
    {
        Vector3 current = attachedTo.rigidBody.velocity;
        Vector3 desired = target.position - transform.position;
        Vector3 steer = Vector3.RotateTowards(current, desired, homingPower*Mathf.Deg2Rad, 0); // 0 maxDegreeDelta
        attachedTo.rigidBody.AddForce(steer - current, ForceMode.VelocityChange);

        //rotate to face steer
        attachedTo.transform.rotation = Quaternion.LookRotation(steer, transform.up); //Vector3.up replaced by transform.up to adjust with the plane "gravity".
    }
}
