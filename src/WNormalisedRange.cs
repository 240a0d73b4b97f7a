/*
 * Serializable pair of bounds within 0 to 1, where Contains accepts either bound order.
 */
using UnityEngine;
using System;

//"0" to "1". No number line allowed.
[Serializable]
public class WNormalisedRange 
{
	[Range(0,1)] public float a = 0;
	[Range(0,1)] public float b = 1;

	public WNormalisedRange()
	{
		
	}

	public bool Contains(float number)
	{
		// The lower bound is included and the upper excluded, so a equal to b contains nothing;
		// with a=0.7 and b=0.2, 0.2 passes and 0.7 fails.
		return (number >= a && number < b) || (number >= b && number < a);
	}
}
