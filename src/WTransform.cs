using System;
using UnityEngine;

// Sometimes you just want to grab a bunch of transform values (like eulerAngle) in one swoop, need to run IK... Instead of hijacking the transform, I just save it somewhere else.
[Serializable]
public class WTransform
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 eulers;
	public Vector3 forward;
	public Vector3 up;
	public Vector3 right;

	public WTransform(Transform input)
	{
		Update(input);
	}

	/// <summary>
	/// Copies values, so later changes to the transform don't show here until Update runs again;
	/// all are world-space.
	/// </summary>
	public void Update (Transform input)
	{
		position = input.position;
		rotation = input.rotation;
		// Eulers are stored alongside rotation so they can be read without converting the
		// quaternion again.
		eulers = input.eulerAngles;
		forward = input.forward;
		up = input.up;
		right = input.right;
	}
}
