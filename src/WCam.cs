using UnityEngine;

/// <summary>
/// The rider camera: it orbits its target at the orbit's angles and distance, easing toward that
/// place, and keeps the secondary target in view while one is set.
/// </summary>
public class WCam : MonoBehaviour
{
    public CamOrbit orbit;
    public CamMovement movement;

    bool paused;

    public void Pause(bool pause)
    {
        paused = pause;
    }

    void LateUpdate()
    {
        if (!paused && orbit.target != null)
        {
            Place(orbit.target.transform.position, false);
        }
    }

    /// <summary>
    /// Moves toward the orbit place around pivot, or straight there when snap, and looks at the
    /// pivot, or halfway to the secondary target while one is set.
    /// </summary>
    public void Place(Vector3 pivot, bool snap)
    {
        movement.targetPos = pivot + Quaternion.Euler(orbit.degrees) * new Vector3(0f, 0f, -orbit.distance);
        transform.position = snap ? movement.targetPos : Vector3.Lerp(transform.position, movement.targetPos, Mathf.Clamp01(movement.speed * Time.deltaTime));
        if (orbit.secondaryTarget != null)
        {
            pivot = (pivot + orbit.secondaryTarget.transform.position) / 2f;
        }
        transform.rotation = Quaternion.LookRotation(pivot - transform.position);
        movement.flatRot = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
    }
}

[System.Serializable]
public class CamOrbit
{
    public GameObject target;
    public GameObject secondaryTarget;

    // Pitch (x, positive looks down) and yaw (y) of the camera around the target.
    public Vector3 degrees = new Vector3(15f, 0f, 0f);
    public float distance = 5f;

    // Swings the camera behind dir, looking along it.
    public void Center(Vector3 dir)
    {
        degrees.y = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Snaps the camera to its orbit place around the target, which has just moved to pos, instead
    /// of easing it across the map. The orbit keeps its own angles, so rot does not turn it.
    /// </summary>
    public static void Teleport(WCam cam, Vector3 pos, Quaternion rot)
    {
        cam.Place(cam.orbit.target != null ? cam.orbit.target.transform.position : pos, true);
    }
}

[System.Serializable]
public class CamMovement
{
    // Where the camera is heading.
    public Vector3 targetPos;
    // The camera's yaw alone, so stick input turns with the view on the ground plane.
    public Quaternion flatRot = Quaternion.identity;
    // How fast it eases toward targetPos, per second.
    public float speed = 8f;
}
