/*
 * Turns an eye transform toward the first visible-layer object that enters its trigger, rotating
 * at most trackingPower degrees per physics step. It keeps tracking that target until it exits the
 * trigger.
 */
using UnityEngine;

public class WTurretCam : MonoBehaviour
{
    public Collider detectionField;
    public Transform eye;
    public LayerMask see;
    public Vector4 limits;

    public Transform lockon;
    [Range(0, 180)]
    public float trackingPower;

    private void FixedUpdate()
    {
        if(lockon != null)
        {
            Track(lockon);
        }
    }

    private void Track(Transform target)
    {
        Vector3 lockonVector = target.position - eye.position;
        // The zero magnitude delta means only the direction changes.
        Vector3 lockonTarget = Vector3.RotateTowards(eye.forward, lockonVector, Mathf.Deg2Rad * trackingPower, 0);
        // The eye only turns while the target lies inside the detection field's world-space
        // bounding box.
        if (detectionField.bounds.Contains(lockon.position))
        {
            eye.rotation = Quaternion.LookRotation(lockonTarget,
                transform.up);
        }
    }

    public bool TestSight(Transform eye, Transform other)
    {
        return ((1 << other.gameObject.layer) | see) == see &&
            !Physics.Linecast(eye.position, other.position, ~see);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (((1 << other.gameObject.layer) | see) == see)
        {
            // Only the first target is taken, and others are ignored until it leaves.
            if (lockon == null)
                lockon = other.transform;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (((1 << other.gameObject.layer) | see) == see)
        {
            if (other.transform == lockon)
                lockon = null;
        }
    }
}
