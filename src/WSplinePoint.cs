/*
 * Wraps a Transform and gives it two child handles, one behind and one ahead along its facing; the
 * handle fields stay unset until Make runs.
 */
using UnityEngine;
using System;

// Used in the CameraSpline editor script, makes matching CameraSplines easier to do.
[Serializable]
public class WSplinePoint
{
	public Transform point;
	public Transform lerpPointA;
	public Transform lerpPointB;

	public WSplinePoint(Transform p)
	{
		point = p;
	}

	public void Make(Vector3 fwd, float length = 0)
	{
		point.forward = fwd;

		lerpPointA = MakeLerp(lerpPointA, "Lerp Point A");
		lerpPointB = MakeLerp(lerpPointB, "Lerp Point B");

		// A zero or negative length falls back to 1, so a length of -3 puts A at local (0,0,-1).
		if (length <= 0)
		{
			length = 1;
		}
		lerpPointA.localPosition = Vector3.back * length;
		lerpPointB.localPosition = Vector3.forward * length;
	}

	Transform MakeLerp (Transform lerp, string name)
	{
		// The argument is overwritten by a lookup of the child by name, so repeated Make calls
		// reuse the existing handles instead of adding duplicates.
		lerp = point.Find(name);
		if (lerp == null)
		{
			lerp = new GameObject(name).transform;
			lerp.parent = point;
			lerp.localEulerAngles = Vector3.zero;
			lerp.localScale = Vector3.one;
		}
		return lerp;
	}
}
