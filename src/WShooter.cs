/*
 * Fires pooled projectiles at objects in visible layers that stay inside its trigger collider.
 * Each shot waits chargeTime, plays an optional muzzle effect, launches a projectile and hands it
 * to a homing attachment if one is set, and then waits out the cooldown, with ready blocking new
 * shots throughout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WShooter : MonoBehaviour
{
    public float speed;
    public float range;
    public float cooldown;
    public Collider sight;
    public LayerMask see;
    public WEffect flash;
    public WProjectile projectile;

    public WShooterProperties properties;
    public WShooterAttachments attachments;

    public bool ready = true;

    public IEnumerator DoCooldown()
    {
        ready = false;
        yield return new WaitForSeconds(cooldown);
        ready = true;
    }

    public void Cooldown()
    {
        StartCoroutine(DoCooldown());
    }

    protected void OnTriggerStay(Collider other)
    {
        // This checks that the collider's layer bit is already part of the see mask.
        if (((1 << other.gameObject.layer) | see) == see)
        {
            if (ready)
                Fire();
        }
    }

    public void Fire()
    {
        // Charging clears ready straight away, so repeated trigger-stay events during the charge
        // do not start more shots.
        StartCoroutine(Fire(properties.chargeTime));
    }

    private IEnumerator Fire(float chargeTime)
    {
        ready = false;
        yield return new WaitForSeconds(chargeTime);
        if (flash != null)
        {
            WEffect e = Unpool(flash, transform);
            e.Play();
        }
        WProjectile p = WGameStuff.pooling.Unpool(projectile, transform);
        // A zero or negative speed or range leaves the projectile's own value unchanged.
        if (speed > 0)
            p.speed = speed;
        if (range > 0)
            p.range = range;
        p.physical.enabled = true;
        // Detaching the projectile means it no longer moves with the shooter.
        p.transform.SetParent(null);

        // Attachments
        if (attachments.homing != null)
        {
            attachments.homing.AttachTo(p);
        }

        Cooldown();
    }

    public bool TestSight(Transform eye, Transform other)
    {
        // The line is only blocked by layers outside see, so targets in see layers do not block
        // each other.
        return ((1 << other.gameObject.layer) | see) == see &&
            !Physics.Linecast(eye.position, other.position, ~see);
    }

    protected WEffect Unpool(WEffect effect, Transform tf)
    {
        return WGameStuff.pooling.Unpool(effect, tf);
    }
}

[System.Serializable]
public class WShooterProperties
{
    public float chargeTime;
}

[System.Serializable]
public class WShooterAttachments
{
    public WShooterHoming homing;
}
