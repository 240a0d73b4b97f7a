/*
 * Drives a WVehicle after a Player-tagged rigidbody that enters its trigger, steering with two
 * NavMeshAgents. Awake detaches secondaryNav so it can plan a path to the target on its own, while
 * nav is only ever sent to a point one unit ahead of the car, pushed sideways toward the first
 * corner of that path. Each physics step chases while a target exists and the sprayable is not
 * done, otherwise stops, then limits pitch and roll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class WKeisatsuCar : MonoBehaviour
{
    public WVehicle car;
    public NavMeshAgent nav;
    public NavMeshAgent secondaryNav;
    public float speed;
    public float steering;
    public float accel = 0.1f;
    public float dotReverseThreshold = -0.1f;
    public Transform target;
    public WSprayable sprayable;
    private float throttle;
    private bool reverse;
    private Vector3 targetPos;
    void Awake()
    {
        // WheelCollider substep settings apply to the whole vehicle, so setting them on the first
        // wheel is enough: threshold 1, with 10 substeps below and above it.
        car.properties.wheelCols[0].ConfigureVehicleSubsteps(1, 10, 10);
        // Unparented so the car's own movement doesn't carry the path-planning agent along with
        // it.
        secondaryNav.transform.parent = null;
        car.Init();
    }
    void FixedUpdate()
    {
        if (target != null && !sprayable.done)
            Chase();
        else
            Stop();
        // Pitch and roll go through WGame.ClampAngle with limits -60 and 60; yaw is left
        // unchanged.
        transform.eulerAngles = new Vector3(WGame.ClampAngle(transform.eulerAngles.x, -60, 60), transform.eulerAngles.y, WGame.ClampAngle(transform.eulerAngles.z, -60, 60));
    }
    void Chase()
    {
        Drive();
    }
    void Stop()
    {
        nav.speed = 0;
        car.Stand();
    }

    void Spot(Transform rider)
    {
        target = rider;
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody != null && other.attachedRigidbody.tag == "Player")
        {
            Transform rider = other.attachedRigidbody.GetComponent<Transform>();
            if (rider != null)
            {
                Spot(rider);
            }
        }
    }
    void Drive()
    {
            nav.speed = speed;
            secondaryNav.destination = target.position;
            // corners[0] is the first point of the secondary agent's path toward the target. While
            // that path is still pending or can't be built it has no corners, and the car heads for
            // the target itself.
            Vector3[] corners = secondaryNav.path.corners;
            Vector3 nextPos = corners.Length > 0 ? corners[0] : target.position;
            Vector3 dirToCorner = nextPos- nav.nextPosition;
            dirToCorner = dirToCorner.normalized;
            Vector3 relativeDirToCorner = car.transform.InverseTransformVector(dirToCorner);
            // The sign of the local x component picks the side: positive offsets to the right,
            // negative to the left, and zero counts as right because Mathf.Sign returns 1.
            Vector3 dodge = car.transform.right * Mathf.Sign(relativeDirToCorner.x) * steering;
            Vector3 mainWaypoint = nav.nextPosition + car.transform.forward;
            Vector3 altWaypoint = mainWaypoint + dodge;
            float cornerDot = Mathf.Clamp01(Vector3.Dot(car.transform.forward, dirToCorner));
            // The more the corner lies ahead, the closer to straight ahead the waypoint is. With
            // cornerDot 1 it is mainWaypoint; with 0 (corner beside or behind, clamped) it is
            // fully offset by steering; with 0.5 it is offset by steering/2.
            nav.destination = Vector3.Lerp(altWaypoint, mainWaypoint, cornerDot);
            Debug.DrawLine(nav.destination, nav.destination+Vector3.up*8,Color.cyan);
            // 25 is 5 squared, so the car is aligned only at 5 units/s or faster.
            if (nav.velocity.sqrMagnitude >= 25)
                car.Align(nav.velocity);
            car.Drive();
            car.Animate();
    }
    IEnumerator Reverse()
    {
        if (!reverse)
        {
            reverse = true;
            float time = 0;
            while (time < 1)
            {
                nav.destination = -car.transform.forward;
                car.Align(-nav.velocity);
                yield return null;
                // Counts each yielded frame's time, so the back-up phase lasts one second.
                time += Time.deltaTime;
            }
            while (nav.velocity.sqrMagnitude > 0.15f)
            {
                nav.destination = car.transform.position;
                yield return null;
            }
            reverse = false;
        }
    }
}
