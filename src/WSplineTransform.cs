using UnityEngine;
using System;

//Saving Transform information in data structures doesn't work, apparently. So I wrote this thing. Don't question my methods.
[Serializable]
public class WSplineTransform
{
	public Vector3 point;
	public Vector3 tangent;

	/// <summary>
	/// Plain Vector3 copies, so the snapshot keeps its values even if the source object changes.
	/// </summary>
	public WSplineTransform(Vector3 p, Vector3 t)
	{
		point = p;
		tangent = t;
	}
}
