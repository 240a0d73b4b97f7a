/*
 * Receives animation events on the rider's model and forwards them to rider: dash windows,
 * strides, crouching, dust and one-shot body sounds.
 */
using UnityEngine;

public class RiderAnim : MonoBehaviour
{
	public WRider rider;

	/// <summary>
	/// stride holds the last side passed to Stride, -1 or 1, so S_Ride_L and S_Ride_R only play for
	/// the matching side.
	/// </summary>
	private float stride;

	private void DashWindow(float seconds)
	{
		rider.DashWindow(seconds);
	}

	private void DashEnd()
	{
		// DashEnd closes the window by passing zero seconds.
		rider.DashWindow(0f);
	}

	private void Stride(int side)
	{
		rider.Stride(side);
		stride = side;
	}

	private void Crouch(int crouch)
	{
		// Animation events carry ints, so any value above 0 means crouching.
		bool crouching = crouch > 0;
		rider.Crouch(crouching);
	}

	private void Dust(float seconds)
	{
		rider.DustOverSeconds(seconds, 0);
	}

	private void S_Ride_L()
	{
		if (stride == -1f) {
			rider.S_Ride(-1);
		}
	}

	private void S_Ride_R()
	{
		if (stride == 1f) {
			rider.S_Ride(1);
		}
	}

	private void S_Spin()
	{
		rider.sound.Play(rider.sound.s_spin, rider.sound.sources.body);
	}

	private void S_Whoosh_1()
	{
		rider.sound.Play(rider.sound.s_whoosh1, rider.sound.sources.body);
	}

	private void S_Whoosh_2()
	{
		rider.sound.Play(rider.sound.s_whoosh2, rider.sound.sources.body);
	}
}
