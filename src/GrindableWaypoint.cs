public class GrindableWaypoint : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform branchInto;

	public bool branchBackwards;

	public float thickness;

	[UnityEngine.RangeAttribute(-1f, 1f)]
	public float bias;

	public GrindableWaypoint previous;

	public GrindableWaypoint next;

	[UnityEngine.HideInInspector]
	public float length;

	public float friction;

	public float gravity;

	public Grindable.RailMaterial material;

	public bool changeThroughout;

	private UnityEngine.CapsuleCollider capsule;

	public GrindableWaypoint()
	{
		this.friction = 1f;
		this.gravity = 1f;
		return;
	}

	private void Start()
	{
		if (this.branchInto == null) {
			// Segments already built by Grindable.Setup have a capsule, so none is added twice.
			if (this.capsule == null) {
				this.CreateCollider();
			}
		} else {
			GrindableWaypoint branch = this.branchInto.gameObject.GetComponent<GrindableWaypoint>();
			if (branch == null) {
				UnityEngine.Debug.Log(this.branchInto.name + " doesn't have a GrindableWaypoint script for " + this.name + " to branch into. Branching cancelled.");
			} else {
				if (!this.branchBackwards) {
					this.next = branch;
				} else {
					this.previous = branch;
				}
				// A backwards branch starts a rail whose first segment Setup already built.
				if (this.capsule == null) {
					this.CreateCollider();
				}
			}
		}
		return;
	}

	public void CreateCollider()
	{
		if (this.next != null) {
			this.length = UnityEngine.Vector3.Distance(this.transform.position, this.next.transform.position);
			this.capsule = this.gameObject.AddComponent<UnityEngine.CapsuleCollider>();
			this.capsule.isTrigger = true;
			this.capsule.direction = 2;
			// The capsule runs along local Z from this waypoint toward the next one. Its rounded
			// caps reach one thickness past each end. For example, length 4 and thickness 0.5 give
			// height 5 with the centre at z 2, so it spans z -0.5 to 4.5.
			this.capsule.height = (this.length + (this.thickness * 2f));
			this.capsule.center = (UnityEngine.Vector3.forward * (this.length / 2f));
			this.capsule.radius = this.thickness;
		}
		// Tag and layer are set even without a next waypoint, so rail ends still count as
		// grindable.
		this.gameObject.tag = "Grindable";
		this.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Grindable");
		return;
	}
}
