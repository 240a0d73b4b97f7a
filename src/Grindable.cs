/*
 * Builds a grindable rail from an ordered list of waypoint transforms. Setup gives each waypoint a
 * GrindableWaypoint and links it to its neighbours. It copies the rail's settings onto waypoints
 * that had no component of their own and gives each segment a trigger capsule. It can also stitch
 * the rail's first or last waypoint to another rail through branchInto, which
 * GrindableWaypoint.Start turns into a real link later.
 */
using UnityEngine;

public class Grindable : MonoBehaviour
{
	[Range(-1f, 1f)]
	public float bias;

	public Transform[] waypoints;

	private bool[] overridden;

	public float thickness;

	public float friction;

	public float gravity;

	public RailMaterial material;

	public Grindable stitchTo;

	public bool stitchBackwards;

	public Grindable()
	{
		thickness = 0.5f;
		friction = 1f;
		gravity = 1f;
	}

	private void Awake()
	{
		// An empty waypoint array leaves the rail with no waypoint components and no colliders.
		if (waypoints.Length > 0)
		{
			Setup();
		}
	}

	private void Setup()
	{
		// overridden marks waypoints that already carried a GrindableWaypoint before Setup; those
		// keep their own friction, gravity, bias and material.
		overridden = new bool[waypoints.Length];
		int i = 0;
		while (i < waypoints.Length) {
			GrindableWaypoint existing = waypoints[i].gameObject.GetComponent<GrindableWaypoint>();
			if (existing != null) {
				overridden[i] = true;
			} else {
				waypoints[i].gameObject.AddComponent<GrindableWaypoint>();
			}
			i++;
		}
		// The material carries down the rail. An overridden waypoint with changeThroughout
		// switches it for every later non-overridden waypoint. With rail material metal and
		// waypoint 2 overridden as electric, waypoints 3 onward get electric.
		RailMaterial currentMaterial = material;
		int index = 0;
		// The last waypoint has no following point, so it gets no next, length or capsule here.
		while (index < waypoints.Length - 1) {
			Transform current = waypoints[index];
			Transform following = waypoints[index + 1];
			// Dividing localScale by lossyScale per axis brings the waypoint's world scale to
			// about 1, so capsule height and radius match world distances.
			Vector3 scale = new Vector3(current.localScale.x / current.lossyScale.x, current.localScale.y / current.lossyScale.y, current.localScale.z / current.lossyScale.z);
			current.localScale = scale;
			float distance = Vector3.Distance(current.position, following.position);
			GrindableWaypoint waypoint = current.gameObject.GetComponent<GrindableWaypoint>();
			if (index > 0) {
				waypoint.previous = waypoints[index - 1].GetComponent<GrindableWaypoint>();
			}
			waypoint.next = following.GetComponent<GrindableWaypoint>();
			waypoint.length = distance;
			if (!overridden[index]) {
				waypoint.thickness = thickness;
				waypoint.friction = friction;
				waypoint.gravity = gravity;
				waypoint.bias = bias;
				waypoint.material = currentMaterial;
			} else {
				// An overridden waypoint with no positive thickness of its own still takes the
				// rail's thickness.
				if (waypoint.thickness <= 0f) {
					waypoint.thickness = thickness;
				}
				if (waypoint.changeThroughout) {
					currentMaterial = waypoint.material;
				}
			}
			// When a segment leads back to the first waypoint, the rail is a loop, so the first
			// waypoint gets this one as its previous.
			if (waypoint.next.gameObject == waypoints[0].gameObject) {
				waypoints[0].gameObject.GetComponent<GrindableWaypoint>().previous = waypoint;
			}
			waypoint.CreateCollider();
			index++;
		}
		if (stitchTo != null) {
			if (stitchTo.waypoints.Length > 0) {
				Transform stitchFrom;
				Transform stitchTarget;
				// A backwards stitch enters a two-waypoint rail at its first waypoint and a longer
				// rail at its last.
				bool twoPoints = stitchTo.waypoints.Length == 2;
				if (stitchBackwards) {
					stitchFrom = waypoints[0];
					if (twoPoints) {
						stitchTarget = stitchTo.waypoints[0];
					} else {
						stitchTarget = stitchTo.waypoints[stitchTo.waypoints.Length - 1];
					}
				} else {
					stitchTarget = stitchTo.waypoints[0];
					stitchFrom = waypoints[waypoints.Length - 1];
				}
				GrindableWaypoint endpoint = stitchFrom.GetComponent<GrindableWaypoint>();
				endpoint.branchInto = stitchTarget;
				endpoint.changeThroughout = true;
				if (stitchBackwards) {
					endpoint.branchBackwards = true;
				}
			}
		}
	}

	public enum RailMaterial
	{
		concrete = 0,
		metal = 1,
		electric = 2
	}
}
