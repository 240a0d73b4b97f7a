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
