/*
 * Holds the particle systems, lights, cameras and trails that RiderAnimController drives for one
 * rider, plus the two spark timers it arms and counts down. RiderTrail manages a single trail: it
 * can be drawn in world space, moved to the TransparentFX layer, or cloned into screen space,
 * where a copy follows the original's on-screen position through the trail camera. Its width,
 * lifetime and light range all scale with normalised speed.
 */
using UnityEngine;

[System.Serializable]
public class RiderEffects
{
    // references
    public ParticleSystem dash;
    public ParticleSystem dashable;
    public ParticleSystem grindL;
    public ParticleSystem grindR;
    public Light grindLightL;
    public Light grindLightR;
    public ParticleSystem dust;
    public ParticleSystem speedLines;
    public Camera trailReferenceCam;
    public Camera trailCam;
    public RiderTrail[] trails;

    [HideInInspector]
    public float sparkTimerL;
    [HideInInspector]
    public float sparkTimerR;
}

[System.Serializable]
public class RiderTrail
{
    public TrailRenderer trail;
    public bool foreground;
    public bool screenSpace;
    public float startSpeed;
    public float fullSpeed;
    public float length;
    public float thickness;

    private Light light;
    private float lightRadius;
    [HideInInspector]
    public Camera trailCam;
    [HideInInspector]
    public Camera worldCam;

    [HideInInspector]
    public TrailRenderer trail2;

    public void Init(Camera cam, Camera refCam)
    {
        light = trail.GetComponent<Light>();
        if(light != null)
        {
            lightRadius = light.range;
        }
        if (screenSpace) {
            // In screen-space mode, the scene trail is kept as a disabled anchor in trail2, and a
            // clone is what actually renders.
            trail2 = trail;
            trail = GameObject.Instantiate(trail);
            trail2.enabled = false;
            if(light != null)
            {
                trail.GetComponent<Light>().enabled = false;
                // The light stays on the original object in the world, so it lights the scene,
                // while the clone's copy of the light is turned off.
                light = trail2.GetComponent<Light>();
                light.enabled = true;
            }
            worldCam = refCam;
            trailCam = cam;
            trail.transform.parent = trailCam.transform;
            trail.gameObject.layer = LayerMask.NameToLayer("Screen Space");
            trail.sortingLayerName = "Trail";
        }
        else if(foreground)
            trail.gameObject.layer = LayerMask.NameToLayer("TransparentFX");
    }

    public void SwitchRef(Camera refCam)
    {
        worldCam = refCam;
    }

    public void Update(float speed)
    {
        if (screenSpace) {
            if (worldCam == null)
            {
                Debug.Log(trail.name + " has no reference cam, fix and re-enable.");
                trail.gameObject.SetActive(false);
            }
            else
            {
                Vector3 viewPos = worldCam.WorldToViewportPoint(trail2.transform.position);
                // The anchor's position in the world camera's viewport is mapped onto the trail
                // camera, which sits at the origin, so the clone tracks the same spot on screen.
                trail.transform.localPosition = trailCam.ViewportToWorldPoint(viewPos);
            }
        }
        // This is the same unclamped normalisation as SpeedLines; with startSpeed 10 and fullSpeed
        // 30, a speed of 20 gives half width, half lifetime and half light range.
        speed = (speed - startSpeed) / (fullSpeed - startSpeed);
        trail.startWidth = speed * thickness;
        trail.time = speed * length;
        if(light != null)
        {
            light.range = speed * lightRadius;
        }
    }
}
