/*
 * Tracks visible targets that enter its trigger and gives each projectile fired by the attached
 * shooter a homing component aimed at the earliest-listed target. attachedTo must be set, because
 * the trigger checks use that shooter's layer mask and sight test.
 */
using UnityEngine;
using System.Collections.Generic;

public class WShooterHoming : MonoBehaviour
{
    [Range(0, 180)]
    public float homingPower;
    public List<Transform> lockon;
    public WShooter attachedTo;

    private void Awake()
    {
        lockon = new List<Transform>();
    }

    public void AttachTo(WProjectile projectile)
    {
        // A new homing component is added for every projectile fired.
        WProjectileHoming homing = projectile.gameObject.AddComponent<WProjectileHoming>();
        projectile.attachments.homing = homing;
        homing.attachedTo = projectile;
        if (homingPower > 0)
            homing.homingPower = homingPower;
        homing.lockedOn = false;
        // It is reset before checking, so a projectile fired with no targets has no lock.
        homing.lockon = null;
        if(lockon.Count > 0)
        {
            homing.lockedOn = true;
            homing.lockon = lockon[0];
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (((1 << other.gameObject.layer) | attachedTo.see) == attachedTo.see)
        {
            // A target is only listed if it is visible as it enters; it stays listed until it
            // leaves, even if its sight line is later blocked.
            if (attachedTo.TestSight(transform, other.transform))
                lockon.Add(other.transform);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (((1 << other.gameObject.layer) | attachedTo.see) == attachedTo.see)
        {
            lockon.Remove(other.transform);
        }
    }
}
