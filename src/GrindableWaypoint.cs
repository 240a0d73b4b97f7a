/*
 * One point of a rail, linked to its previous and next points by Grindable.Setup. Its trigger
 * capsule spans from this point to the next. At Start, a set branchInto replaces next, or previous
 * when branchBackwards, with the target's waypoint.
 */
using UnityEngine;

public class GrindableWaypoint : MonoBehaviour
{
	public Transform branchInto;

	public bool branchBackwards;

	public float thickness;

	[Range(-1f, 1f)]
	public float bias;

	public GrindableWaypoint previous;

	public GrindableWaypoint next;

	[HideInInspector]
	public float length;

	public float friction;

	public float gravity;

	public Grindable.RailMaterial material;

	public bool changeThroughout;

	private CapsuleCollider capsule;

	public GrindableWaypoint()
	{
		friction = 1f;
		gravity = 1f;
	}

	private void Start()
	{
		// Without a branch, only waypoints that Setup skipped, such as a rail's last point, still
		// lack a capsule here.
		if (branchInto == null) {
			if (capsule == null) {
				CreateCollider();
			}
		} else {
			GrindableWaypoint branch = branchInto.gameObject.GetComponent<GrindableWaypoint>();
			if (branch == null) {
				Debug.Log(branchInto.name + " doesn't have a GrindableWaypoint script for " + name + " to branch into. Branching cancelled.");
			} else {
				if (!branchBackwards) {
					next = branch;
				} else {
					previous = branch;
				}
				// A backwards branch starts a rail whose first segment Setup already built.
				if (capsule == null) {
					CreateCollider();
				}
			}
		}
	}

	public void CreateCollider()
	{
		// The capsule lies along local z, is centred halfway along the segment and reaches one
		// thickness past each end. With length 4 and thickness 0.5, the height is 5 and the centre
		// is at z 2.
		if (next != null) {
			length = Vector3.Distance(transform.position, next.transform.position);
			capsule = gameObject.AddComponent<CapsuleCollider>();
			capsule.isTrigger = true;
			capsule.direction = 2;
			capsule.height = length + thickness * 2f;
			capsule.center = Vector3.forward * (length / 2f);
			capsule.radius = thickness;
		}
		// Tag and layer are set even when there is no next, so an end point is still marked
		// Grindable.
		gameObject.tag = "Grindable";
		gameObject.layer = LayerMask.NameToLayer("Grindable");
	}
}
