/*
 * Drives eyes drawn as textures on a skinned mesh, plus their blinking and head look-at. Init
 * binds each UVEye to its material and the Animator and groups blinkers that share a nonzero
 * syncNum. Each FixedUpdate aims every eye at overrideTarget, else baseTarget, else its own
 * targetPos, then advances its blinker. OnAnimatorIK turns the head toward the same target, while
 * UVEye.LookAt turns the eye's head-space direction into a clamped texture offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class UVEyes : MonoBehaviour
{
	public SkinnedMeshRenderer rend;

	public Transform head;

	public UVEye[] eyes;

	public List<BlinkControl>[] syncGroups;

	public Transform baseTarget;

	public Transform overrideTarget;

	[Range(0f, 1f)]
	public float headTorsoRatio;

	public Vector3 targetOffset;

	public Vector2 focus;

	private Animator anim;

	private Vector3 headRot;

	private Vector3 focusPos;

	public UVEyes()
	{
		headTorsoRatio = 0.3f;
	}

	private void Awake()
	{
		anim = gameObject.GetComponent<Animator>();
		// Init runs from both Awake and OnEnable, so the sync groups are rebuilt each time the
		// object is enabled.
		Init();
	}

	private void OnEnable()
	{
		anim = gameObject.GetComponent<Animator>();
		Init();
	}

	private void Init()
	{
		int maxSync = 0;
		foreach (UVEye eye in eyes) {
			eye.ApplyTo(anim, rend, head);
			eye.blinker.face = this;
			if (eye.blinker.syncNum > maxSync) {
				maxSync = eye.blinker.syncNum;
			}
		}
		if (maxSync > 0) {
			// The array is sized maxSync + 1 so syncNum indexes it directly; slot 0 stays null
			// because syncNum 0 means unsynced.
			syncGroups = new List<BlinkControl>[maxSync + 1];
			foreach (UVEye eye in eyes) {
				if (eye.blinker.syncNum > 0) {
					if (syncGroups[eye.blinker.syncNum] == null) {
						syncGroups[eye.blinker.syncNum] = new List<BlinkControl>();
						// The first blinker met for a group becomes its leader.
						eye.blinker.syncedAndLeader = true;
					}
					syncGroups[eye.blinker.syncNum].Add(eye.blinker);
				}
			}
		}
		// The focus starts one unit in front of the head, so the first look-at lerp begins from
		// straight ahead.
		focusPos = head.position + head.forward;
	}

	private void FixedUpdate()
	{
		EyeUpdate();
	}

	public void SetWeight(float ratio)
	{
		// The clamped focus.x is the overall look weight, ratio is the body weight and 1 - ratio
		// the head weight. The default 0.3 gives body 0.3 and head 0.7.
		anim.SetLookAtWeight(Mathf.Clamp01(focus.x), ratio, 1f - ratio);
	}

	private void EyeUpdate()
	{
		int i = 0;
		while (i < eyes.Length) {
			UVEye eye = eyes[i];
			if (!overrideTarget) {
				if (!baseTarget) {
					// With no target at all, eyes without lookAt keep their last offset, but their
					// blinkers still update below.
					if (eye.lookAt) {
						eye.LookAt(eye.targetPos);
					}
				} else {
					eye.LookAt(baseTarget.position + targetOffset);
				}
			} else {
				eye.LookAt(overrideTarget.position + targetOffset);
			}
			eye.Update();
			i++;
		}
	}

	private void OnAnimatorIK()
	{
		// Skipped while time is stopped, so the head keeps its last aim during a pause.
		if (!(Time.timeScale <= 0f)) {
			if (!overrideTarget) {
				if (baseTarget) {
					LookAtTarget(baseTarget);
				}
			} else {
				LookAtTarget(overrideTarget);
			}
		}
	}

	private void LookAtTarget(Transform target)
	{
		// Scaling by deltaTime * 60 keeps the smoothing per second steady. focus.y 0.1 moves about
		// a tenth of the way each frame at 60 fps, and any product of 1 or more snaps straight to
		// the target.
		focusPos = Vector3.Lerp(focusPos, target.position, focus.y * Time.deltaTime * 60f);
		anim.SetLookAtPosition(focusPos);
		SetWeight(headTorsoRatio);
	}
}

[System.Serializable]
public class UVEye
{
	[HideInInspector]
	public Material mat;

	[HideInInspector]
	public Animator face;

	[HideInInspector]
	public Vector3 targetPos;

	public int matNum;

	public Texture tex;

	public Transform center;

	public bool lookAt;

	public GameObject target;

	public Vector3 targetOffset;

	public Vector2 influence;

	public Vector2 range;

	public string lookParam;

	public BlinkControl blinker;

	private Vector2 offset;

	private Transform headBone;

	public void ApplyTo(Animator anim, SkinnedMeshRenderer mesh, Transform head)
	{
		face = anim;
		// The blinker drives the same Animator that holds the look parameter.
		blinker.mesh = anim;
		mat = mesh.materials[matNum];
		headBone = head;
		if (tex != null) {
			mat.mainTexture = tex;
		}
	}

	public void Update()
	{
		if (blinker.enabled) {
			blinker.Update();
		}
	}

	public void LookAt(Vector3 point)
	{
		// A target GameObject wins. Otherwise a zero point counts as no aim and targetPos is used
		// instead.
		if (!target) {
			if (point != Vector3.zero) {
				point += targetOffset;
			} else {
				point = targetPos + targetOffset;
			}
		} else {
			point = target.transform.position + targetOffset;
		}
		center.LookAt(point, headBone.up);
		// The eye's forward in head space. Its x gives the horizontal texture shift and its
		// negated y the vertical shift.
		Vector3 localForward = Quaternion.Inverse(headBone.rotation) * center.forward;
		Debug.DrawLine(center.position, center.position + center.forward, Color.cyan);
		offset = new Vector2(localForward.x, 0f - localForward.y);
		// Influence scales each axis, range.y caps the vertical part and range.x caps the total
		// length. With forward (0.5, -0.2), influence (0.2, 0.2) and range (0.05, 0.1), the offset
		// is (0.1, 0.04), which is then shortened to length 0.05.
		offset = Vector2.Scale(offset, influence);
		offset.y = Mathf.Clamp(offset.y, 0f - range.y, range.y);
		offset = Vector2.ClampMagnitude(offset, range.x);
		mat.mainTextureOffset = offset;
		if (lookParam != string.Empty) {
			// The parameter gets the vertical offset as a fraction of range.y, negated, from -1 to
			// 1.
			face.SetFloat(lookParam, 0f - offset.y / range.y);
		}
	}
}

[System.Serializable]
public class BlinkControl
{
	[HideInInspector]
	public UVEyes face;

	[HideInInspector]
	public Animator mesh;

	[HideInInspector]
	public bool syncedAndLeader;

	public bool enabled;

	public int syncNum;

	public string parameter;

	public Vector2 interval;

	public Vector2 shutTime;

	public Vector2 openTime;

	private float t;

	private float movementTime;

	private int part;

	private float target;

	private float currentShape;

	public BlinkControl()
	{
		movementTime = 1f;
	}

	public void LerpToShape(float lerpTarget, float lerpTime)
	{
		t = 0f;
		movementTime = lerpTime;
		target = lerpTarget;
	}

	public void Update()
	{
		// Only unsynced blinkers and group leaders advance the timer. Followers just apply the
		// value their leader last copied into currentShape.
		if (syncedAndLeader | (syncNum == 0)) {
			if (t >= movementTime) {
				// The cycle runs part 0 to shut toward 1 over shutTime, then part 1 to open to 0
				// over openTime, then part 2 to hold at 0 for interval.
				switch (part) {
					case 1:
						LerpToShape(0f, Random.Range(openTime.x, openTime.y));
						part = 2;
						break;
					case 2:
						LerpToShape(0f, Random.Range(interval.x, interval.y));
						part = 0;
						break;
					default:
						LerpToShape(1f, Random.Range(shutTime.x, shutTime.y));
						part = 1;
						break;
				}
			}
			// Each frame lerps from the Animator's current value, so the shape eases in rather
			// than moving linearly, and it reaches target once t passes movementTime.
			currentShape = Mathf.Lerp(mesh.GetFloat(parameter), target, t / movementTime);
			if (syncedAndLeader) {
				// Followers get the leader's value before their own Update applies it.
				foreach (BlinkControl follower in face.syncGroups[syncNum]) {
					if (!follower.syncedAndLeader) {
						follower.currentShape = currentShape;
					}
				}
			}
			t += Time.deltaTime;
		}
		ApplyShape(currentShape);
	}

	private void ApplyShape(float percent)
	{
		mesh.SetFloat(parameter, percent);
	}
}
