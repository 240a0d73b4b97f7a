public class Grindable : UnityEngine.MonoBehaviour
{
	[UnityEngine.RangeAttribute(-1f, 1f)]
	public float bias;

	public UnityEngine.Transform[] waypoints;

	private bool[] overridden;

	public float thickness;

	public float friction;

	public float gravity;

	public Grindable.RailMaterial material;

	public Grindable stitchTo;

	public bool stitchBackwards;

	public Grindable()
	{
		this.thickness = 0.5f;
		this.friction = 1f;
		this.gravity = 1f;
		return;
	}

	private void Awake()
	{
		// An empty rail skips setup entirely, which leaves overridden null.
		if (!(this.waypoints.Length <= 0))
		{
			this.Setup();
		}
		return;
	}

	private void Setup()
	{
		this.overridden = new bool[this.waypoints.Length];
		int i = 0;
		while (i < this.waypoints.Length) {
			GrindableWaypoint existing = this.waypoints[i].gameObject.GetComponent<GrindableWaypoint>();
			if (!(existing == null)) {
				this.overridden[i] = true;
			} else {
				this.waypoints[i].gameObject.AddComponent<GrindableWaypoint>();
			}
			i = (i + 1);
		}
		Grindable.RailMaterial currentMaterial = this.material;
		int index = 0;
		// The last waypoint is never "current" in this loop, so it gets no next, length or
		// collider here.
		while (index < (this.waypoints.Length - 1)) {
			UnityEngine.Transform current = this.waypoints[index];
			UnityEngine.Transform following = this.waypoints[(index + 1)];
			// Dividing local by lossy scale per axis cancels the parents' scale, so the waypoint
			// ends with a world scale of about 1 and the capsule sizes built from world distances
			// stay in world units. For example, a parent scale of 2 and a local scale of 1 give a
			// lossy scale of 2, so the local scale becomes 0.5. A zero lossy axis divides by zero.
			UnityEngine.Vector3 scale = new UnityEngine.Vector3((current.localScale.x / current.lossyScale.x), (current.localScale.y / current.lossyScale.y), (current.localScale.z / current.lossyScale.z));
			current.localScale = scale;
			float distance = UnityEngine.Vector3.Distance(current.position, following.position);
			GrindableWaypoint waypoint = current.gameObject.GetComponent<GrindableWaypoint>();
			if (index > 0) {
				waypoint.previous = this.waypoints[(index - 1)].GetComponent<GrindableWaypoint>();
			}
			waypoint.next = following.GetComponent<GrindableWaypoint>();
			waypoint.length = distance;
			// Waypoints that already carried a GrindableWaypoint keep their own settings. Only a
			// thickness of zero or less falls back to the rail's value.
			if (!this.overridden[index]) {
				waypoint.thickness = this.thickness;
				waypoint.friction = this.friction;
				waypoint.gravity = this.gravity;
				waypoint.bias = this.bias;
				waypoint.material = currentMaterial;
			} else {
				if (waypoint.thickness <= 0f) {
					waypoint.thickness = this.thickness;
				}
				// An overriding waypoint with changeThroughout passes its material on to every
				// later non-overriding segment.
				if (waypoint.changeThroughout) {
					currentMaterial = waypoint.material;
				}
			}
			// Only when the last waypoint repeats the first does the rail close into a loop. The
			// first waypoint then links back to the final segment.
			if (waypoint.next.gameObject == this.waypoints[0].gameObject) {
				this.waypoints[0].gameObject.GetComponent<GrindableWaypoint>().previous = waypoint;
			}
			waypoint.CreateCollider();
			index = (index + 1);
		}
		if (this.stitchTo != null) {
			if (this.stitchTo.waypoints.Length > 0) {
				UnityEngine.Transform stitchFrom;
				UnityEngine.Transform stitchTarget;
				bool twoPoints = this.stitchTo.waypoints.Length == 2;
				if (this.stitchBackwards) {
					stitchFrom = this.waypoints[0];
					// When stitching backwards into a two-point rail, the link goes to its first
					// waypoint rather than its last.
					if (twoPoints) {
						stitchTarget = this.stitchTo.waypoints[0];
					} else {
						stitchTarget = this.stitchTo.waypoints[(this.stitchTo.waypoints.Length - 1)];
					}
				} else {
					stitchTarget = this.stitchTo.waypoints[0];
					stitchFrom = this.waypoints[(this.waypoints.Length - 1)];
				}
				GrindableWaypoint endpoint = stitchFrom.GetComponent<GrindableWaypoint>();
				endpoint.branchInto = stitchTarget;
				endpoint.changeThroughout = true;
				if (this.stitchBackwards) {
					endpoint.branchBackwards = true;
				}
			}
		}
		return;
	}

	public enum RailMaterial
	{
		concrete = 0,
		metal = 1,
		electric = 2
	}
}
