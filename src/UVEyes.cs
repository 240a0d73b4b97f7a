public class UVEyes : UnityEngine.MonoBehaviour
{
	public UnityEngine.SkinnedMeshRenderer rend;

	public UnityEngine.Transform head;

	public UVEye[] eyes;

	public System.Collections.Generic.List<BlinkControl>[] syncGroups;

	public UnityEngine.Transform baseTarget;

	public UnityEngine.Transform overrideTarget;

	[UnityEngine.RangeAttribute(0f, 1f)]
	public float headTorsoRatio;

	public UnityEngine.Vector3 targetOffset;

	public UnityEngine.Vector2 focus;

	private UnityEngine.Animator anim;

	private UnityEngine.Vector3 headRot;

	private UnityEngine.Vector3 focusPos;

	public UVEyes()
	{
		this.headTorsoRatio = 0.3f;
		return;
	}

	private void Awake()
	{
		this.anim = this.gameObject.GetComponent<UnityEngine.Animator>();
		this.Init();
		return;
	}

	/// <summary>
	/// On the first activation both Awake and OnEnable run, so Init runs twice and the groups are
	/// rebuilt each time.
	/// </summary>
	private void OnEnable()
	{
		this.anim = this.gameObject.GetComponent<UnityEngine.Animator>();
		this.Init();
		return;
	}

	private void Init()
	{
		int maxSync = 0;
		foreach (UVEye eye in this.eyes) {
			eye.ApplyTo(this.anim, this.rend, this.head);
			eye.blinker.face = this;
			if (eye.blinker.syncNum > maxSync) {
				maxSync = eye.blinker.syncNum;
			}
		}
		if (maxSync > 0) {
			// Index 0 stays unused because syncNum 0 means unsynced. The first eye in array order
			// with a given syncNum becomes that group's leader.
			this.syncGroups = new System.Collections.Generic.List<BlinkControl>[(maxSync + 1)];
			foreach (UVEye eye in this.eyes) {
				if (eye.blinker.syncNum > 0) {
					if (this.syncGroups[eye.blinker.syncNum] == null) {
						this.syncGroups[eye.blinker.syncNum] = new System.Collections.Generic.List<BlinkControl>();
						eye.blinker.syncedAndLeader = true;
					}
					this.syncGroups[eye.blinker.syncNum].Add(eye.blinker);
				}
			}
		}
		this.focusPos = (this.head.position + this.head.forward);
		return;
	}

	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed step, so blink timing follows the
	/// physics rate.
	/// </summary>
	private void FixedUpdate()
	{
		this.EyeUpdate();
		return;
	}

	public void SetWeight(float ratio)
	{
		// The ratio is the body share of the look-at, and 1 - ratio is the head share. The default
		// of 0.3 gives body 0.3 and head 0.7.
		this.anim.SetLookAtWeight(UnityEngine.Mathf.Clamp01(this.focus.x), ratio, (1f - ratio));
		return;
	}

	private void EyeUpdate()
	{
		UVEye[] eyeList = this.eyes;
		int count = eyeList.Length;
		int i = 0;
		while (i < count) {
			UVEye eye = eyeList[i];
			if (!this.overrideTarget) {
				if (!this.baseTarget) {
					if (eye.lookAt) {
						eye.LookAt(eye.targetPos);
					}
				} else {
					eye.LookAt((this.baseTarget.position + this.targetOffset));
				}
			} else {
				eye.LookAt((this.overrideTarget.position + this.targetOffset));
			}
			eye.Update();
			i++;
		}
		return;
	}

	private void OnAnimatorIK()
	{
		// Head look-at is left untouched while time is paused.
		if (!(UnityEngine.Time.timeScale <= 0f)) {
			if (!this.overrideTarget) {
				if (this.baseTarget) {
					this.LookAtTarget(this.baseTarget);
				}
			} else {
				this.LookAtTarget(this.overrideTarget);
			}
		}
		return;
	}

	private void LookAtTarget(UnityEngine.Transform t)
	{
		// The step is scaled so that focus.y is the per-frame blend at 60 fps. With focus.y 0.1,
		// the step is 0.1 at 60 fps and 0.2 at 30 fps. Lerp clamps the step at 1.
		this.focusPos = UnityEngine.Vector3.Lerp(this.focusPos, t.position, ((this.focus.y * UnityEngine.Time.deltaTime) * 60f));
		this.anim.SetLookAtPosition(this.focusPos);
		this.SetWeight(this.headTorsoRatio);
		return;
	}
}

[System.Serializable]
public class UVEye
{
	[UnityEngine.HideInInspector]
	public UnityEngine.Material mat;

	[UnityEngine.HideInInspector]
	public UnityEngine.Animator face;

	[UnityEngine.HideInInspector]
	public UnityEngine.Vector3 targetPos;

	public int matNum;

	public UnityEngine.Texture tex;

	public UnityEngine.Transform center;

	public bool lookAt;

	public UnityEngine.GameObject target;

	public UnityEngine.Vector3 targetOffset;

	public UnityEngine.Vector2 influence;

	public UnityEngine.Vector2 range;

	public string lookParam;

	public BlinkControl blinker;

	private UnityEngine.Vector2 offset;

	private UnityEngine.Transform headBone;

	public UVEye()
	{
		return;
	}

	public void ApplyTo(UnityEngine.Animator anim, UnityEngine.SkinnedMeshRenderer mesh, UnityEngine.Transform head)
	{
		this.face = anim;
		this.blinker.mesh = anim;
		this.mat = mesh.materials[this.matNum];
		this.headBone = head;
		if (this.tex != null) {
			this.mat.mainTexture = this.tex;
		}
		return;
	}

	public void Update()
	{
		if (this.blinker.enabled) {
			this.blinker.Update();
		}
		return;
	}

	public void LookAt(UnityEngine.Vector3 point)
	{
		// A target object wins over the passed point. A zero point means "no point given" and
		// falls back to the stored targetPos. Both this offset and the caller's offset are added.
		if (!this.target) {
			if (point != UnityEngine.Vector3.zero) {
				point = (point + this.targetOffset);
			} else {
				point = (this.targetPos + this.targetOffset);
			}
		} else {
			point = (this.target.transform.position + this.targetOffset);
		}
		this.center.LookAt(point, this.headBone.up);
		UnityEngine.Vector3 localForward = (UnityEngine.Quaternion.Inverse(this.headBone.rotation) * this.center.forward);
		UnityEngine.Debug.DrawLine(this.center.position, (this.center.position + this.center.forward), UnityEngine.Color.cyan);
		// V is negated so that looking up moves the texture in the matching direction.
		this.offset = new UnityEngine.Vector2(localForward.x, (0f - localForward.y));
		this.offset = UnityEngine.Vector2.Scale(this.offset, this.influence);
		this.offset.y = UnityEngine.Mathf.Clamp(this.offset.y, (0f - this.range.y), this.range.y);
		// The vertical offset is clamped first, then the whole vector is limited to radius
		// range.x. For example, (0.1, -0.15) with range (0.12, 0.1) becomes (0.1, -0.1), then
		// about (0.085, -0.085).
		this.offset = UnityEngine.Vector2.ClampMagnitude(this.offset, this.range.x);
		this.mat.mainTextureOffset = this.offset;
		// The animator value lies in -1..1 because offset.y was clamped to range.y. A range.y of
		// zero divides by zero.
		if (this.lookParam != string.Empty) {
			this.face.SetFloat(this.lookParam, (0f - (this.offset.y / this.range.y)));
		}
		return;
	}
}

[System.Serializable]
public class BlinkControl
{
	[UnityEngine.HideInInspector]
	public UVEyes face;

	[UnityEngine.HideInInspector]
	public UnityEngine.Animator mesh;

	[UnityEngine.HideInInspector]
	public bool syncedAndLeader;

	public bool enabled;

	public int syncNum;

	public string parameter;

	public UnityEngine.Vector2 interval;

	public UnityEngine.Vector2 shutTime;

	public UnityEngine.Vector2 openTime;

	private float t;

	private float movementTime;

	private int part;

	private float target;

	private float c;

	public BlinkControl()
	{
		// With t at 0, the first blink starts only after this one second has passed.
		this.movementTime = 1f;
		return;
	}

	public void LerpToShape(float lerpTarget, float lerpTime)
	{
		this.t = 0f;
		this.movementTime = lerpTime;
		this.target = lerpTarget;
		return;
	}

	public void Update()
	{
		// Only unsynced blinkers and group leaders advance the timer. Followers just apply the
		// value their leader last copied into c.
		if (this.syncedAndLeader | (this.syncNum == 0)) {
			if (this.t >= this.movementTime) {
				// Blink cycle: 0 closes to 1 over shutTime, 1 opens to 0 over openTime, and 2
				// holds open for interval before closing again.
				switch (this.part) {
					case 1:
						this.LerpToShape(0f, UnityEngine.Random.Range(this.openTime.x, this.openTime.y));
						this.part = 2;
						break;
					case 2:
						this.LerpToShape(0f, UnityEngine.Random.Range(this.interval.x, this.interval.y));
						this.part = 0;
						break;
					default:
						this.LerpToShape(1f, UnityEngine.Random.Range(this.shutTime.x, this.shutTime.y));
						this.part = 1;
						break;
				}
			}
			// The start value is re-read from the animator every step, so this eases toward the
			// target rather than moving linearly. It still reaches the target once t reaches
			// movementTime.
			this.c = UnityEngine.Mathf.Lerp(this.mesh.GetFloat(this.parameter), this.target, (this.t / this.movementTime));
			if (this.syncedAndLeader) {
				foreach (BlinkControl follower in this.face.syncGroups[this.syncNum]) {
					if (!follower.syncedAndLeader) {
						follower.c = this.c;
					}
				}
			}
			this.t = (this.t + UnityEngine.Time.deltaTime);
		}
		this.ApplyShape(this.c);
		return;
	}

	private void ApplyShape(float percent)
	{
		this.mesh.SetFloat(this.parameter, percent);
		return;
	}
}
