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

public class IfPlatform : UnityEngine.MonoBehaviour
{
	public UnityEngine.RuntimePlatform[] platforms;

	public IfPlatform()
	{
		return;
	}

	private void Start()
	{
		bool matches = false;
		int i = 0;
		// An empty platform list always deactivates the object.
		while (i < this.platforms.Length) {
			if (UnityEngine.Application.platform == this.platforms[i]) {
				matches = true;
				break;
			} else {
				i = (i + 1);
			}
		}
		this.gameObject.SetActive(matches);
		return;
	}
}

public class PreStart : UnityEngine.MonoBehaviour
{
	public PreStart()
	{
		return;
	}

	private void Awake()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("start");
		return;
	}
}

/// <summary>
/// These methods are called by name from animation events, so renaming them breaks the clips that
/// use them.
/// </summary>
public class RiderAnim : UnityEngine.MonoBehaviour
{
	public WRider rider;

	private float stride;

	public RiderAnim()
	{
		return;
	}

	private void DashWindow(float seconds)
	{
		this.rider.DashWindow(seconds);
		return;
	}

	private void DashEnd()
	{
		this.rider.DashWindow(0f);
		return;
	}

	private void Stride(int side)
	{
		this.rider.Stride(side);
		this.stride = ((float)side);
		return;
	}

	private void Crouch(int crouch)
	{
		bool crouching = crouch > 0;
		this.rider.Crouch(crouching);
		return;
	}

	private void Dust(float seconds)
	{
		this.rider.DustOverSeconds(seconds, 0);
		return;
	}

	/// <summary>
	/// The footstep sound plays only when the last Stride event was on the same side, with -1 for
	/// left and 1 for right.
	/// </summary>
	private void S_Ride_L()
	{
		if (this.stride == -1f) {
			this.rider.S_Ride(-1);
		}
		return;
	}

	private void S_Ride_R()
	{
		if (this.stride == 1f) {
			this.rider.S_Ride(1);
		}
		return;
	}

	private void S_Spin()
	{
		this.rider.sound.Play(this.rider.sound.s_spin, this.rider.sound.sources.body);
		return;
	}

	private void S_Whoosh_1()
	{
		this.rider.sound.Play(this.rider.sound.s_whoosh1, this.rider.sound.sources.body);
		return;
	}

	private void S_Whoosh_2()
	{
		this.rider.sound.Play(this.rider.sound.s_whoosh2, this.rider.sound.sources.body);
		return;
	}
}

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

public class WAudio : UnityEngine.MonoBehaviour
{
	public WGame game;

	public UnityEngine.AudioSource self;

	public WMusic music;

	public WSoundBank universalSounds;

	[UnityEngine.HideInInspector]
	public WSong currentSong;

	[UnityEngine.HideInInspector]
	public float sfxVolume;

	public WAudio()
	{
		this.sfxVolume = 0.5f;
		return;
	}

	private void Update()
	{
		this.music.Update();
		return;
	}

	public static void PlaySound(WSoundEffect sound, UnityEngine.Vector3 position)
	{
		if ((sound != null) && (sound.clips.Length > 0)) {
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			// With a single clip, the stored index is left as it is.
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			UnityEngine.AudioSource.PlayClipAtPoint(sound.clips[clipIndex], position, sound.volume);
		}
		return;
	}

	public void PlaySound(WSoundEffect sound)
	{
		if ((sound == null) || (sound.clips.Length <= 0)) {
			return;
		} else {
			float oldVolume = this.self.volume;
			float oldPitch = this.self.pitch;
			// PlayOneShot scales by the source volume, so it is set to 1 to let sound.volume apply
			// on its own. Both volume and pitch are restored afterwards.
			this.self.volume = 1f;
			this.self.pitch = sound.pitch;
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			this.self.PlayOneShot(sound.clips[clipIndex], sound.volume);
			this.self.volume = oldVolume;
			this.self.pitch = oldPitch;
			return;
		}
	}

	public static void PlaySound(WSoundEffect sound, UnityEngine.AudioSource source = null)
	{
		if ((source == null) || ((sound == null) || (sound.clips.Length <= 0))) {
			return;
		} else {
			float oldVolume = source.volume;
			float oldPitch = source.pitch;
			source.volume = 1f;
			source.pitch = sound.pitch;
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			source.PlayOneShot(sound.clips[clipIndex], sound.volume);
			source.volume = oldVolume;
			source.pitch = oldPitch;
			return;
		}
	}

	public static void PlayInterruptible(WSoundEffect sound, UnityEngine.AudioSource source = null)
	{
		if (source == null) {
			return;
		} else {
			if (sound.clips.Length <= 0) {
				return;
			} else {
				// Stopping first means each call cuts off the previous clip instead of layering
				// it.
				source.Stop();
				int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
				if (sound.clips.Length > 1) {
					sound.currentClip = clipIndex;
				}
				source.clip = sound.clips[clipIndex];
				source.volume = sound.volume;
				source.pitch = sound.pitch;
				source.Play();
				return;
			}
		}
	}

	public void ChangeMusicVolume(float v)
	{
		this.music.ChangeVolume(v);
		return;
	}
}

[System.Serializable]
public class WMusic
{
	public bool enabled;

	public bool play;

	public UnityEngine.AudioSource source;

	public System.Collections.Generic.List<WSong> playlist;

	[UnityEngine.RangeAttribute(0f, 1f)]
	public float volume;

	public UnityEngine.Animator titleAnim;

	public UnityEngine.UI.Text title;

	public UnityEngine.UI.Text artist;

	public WMultiInput skipTrack;

	public WMultiInput volumeUp;

	public WMultiInput volumeDown;

	public UnityEngine.UI.Slider volumeSlider;

	private float skipTrackHeldLength;

	private WSong currentSong;

	private WNetriumMainMenu menu;

	public WMusic()
	{
		this.enabled = true;
		this.play = true;
		this.volume = 1f;
		return;
	}

	public void Update()
	{
		if (this.enabled) {
			// Tracks advance by themselves: whenever the source stops, another random song starts.
			if (this.play && !this.source.isPlaying) {
				this.PlayRandom();
			}
			// Holding skip turns the volume inputs into 0.1 steps, clamped to 0..1.
			if (this.skipTrack.IsDown()) {
				// Held time is capped at 1 because it is only compared with 0.25. Unscaled time
				// keeps this working while the game is paused.
				this.skipTrackHeldLength = UnityEngine.Mathf.Clamp01((this.skipTrackHeldLength + UnityEngine.Time.unscaledDeltaTime));
				this.volumeUp.Update();
				this.volumeDown.Update();
				float change = 0f;
				if (this.volumeUp.WasPressed()) {
					change = (change + 0.1f);
				}
				if (this.volumeDown.WasPressed()) {
					change = (change - 0.1f);
				}
				this.ChangeVolume(UnityEngine.Mathf.Clamp01((this.volume + change)));
				if (change != 0f) {
					this.UpdateSlider();
				}
				if (this.menu) {
					this.UpdateOptionsSlider();
				}
			}
			if (this.skipTrack.WasReleased()) {
				// Only a release within 0.25 s counts as a skip, so a hold used to change volume
				// does not change the track.
				if (this.play && this.skipTrackHeldLength < 0.25f) {
					this.PlayRandom();
				}
				this.skipTrackHeldLength = 0f;
			}
		}
		return;
	}

	public void UpdateSlider()
	{
		this.volumeSlider.value = this.volume;
		this.titleAnim.SetTrigger("Slider");
		return;
	}

	public void GetOptionsSlider()
	{
		this.menu = UnityEngine.Object.FindObjectOfType<WNetriumMainMenu>();
		return;
	}

	public void UpdateOptionsSlider()
	{
		if ((this.menu.settings != null) && (this.menu.settings.volume != null)) {
			this.menu.settings.volume.value = this.volume;
		}
		return;
	}

	public void Animate()
	{
		this.title.text = this.currentSong.title;
		this.artist.text = this.currentSong.artist;
		this.titleAnim.SetTrigger("Animate");
		return;
	}

	public void PlayRandom()
	{
		this.PlaySong(WGame.RandomBut(0, this.playlist.Count, this.playlist.IndexOf(this.currentSong)));
		return;
	}

	public void PlaySong(int s)
	{
		if (this.playlist.Count > 0) {
			this.PlaySong(this.playlist[s]);
		}
		return;
	}

	public void PlaySong(WSong song)
	{
		// Nothing starts while music is disabled or muted, and currentSong then stays as before.
		if (!this.enabled || (this.volume <= 0f)) {
			return;
		} else {
			this.source.Stop();
			this.source.clip = song.clip;
			this.source.volume = (song.volume * this.volume);
			this.currentSong = song;
			this.source.Play();
			this.Animate();
			return;
		}
	}

	public void ChangeVolume(float v)
	{
		this.volume = v;
		UnityEngine.PlayerPrefs.SetFloat("Volume", this.volume);
		this.UpdateVolume();
		return;
	}

	public void UpdateVolume()
	{
		this.source.volume = (this.currentSong.volume * this.volume);
		// A volume of zero stops the automatic restart in Update. Raising it above zero restarts
		// play on the next Update once the source is idle.
		this.play = this.volume > 0f;
		return;
	}

	public void Stop()
	{
		// Disabling keeps Update from restarting playback until Restart is called.
		this.enabled = false;
		this.source.Stop();
		return;
	}

	public void Restart()
	{
		if (this.volume > 0f) {
			this.enabled = true;
			this.PlayRandom();
		}
		return;
	}

	public System.Collections.IEnumerator FadeOut(float over = 3f)
	{
		float startVolume = this.source.volume;
		float remaining = 1f;
		while (remaining > 0f) {
			this.source.volume = UnityEngine.Mathf.Lerp(0f, startVolume, remaining);
			yield return null;
			remaining -= UnityEngine.Time.unscaledDeltaTime / over;
		}
		// Stop disables the music, so Update does not start another track after the fade.
		this.Stop();
	}
}
