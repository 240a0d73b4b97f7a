/*
 * Serializable groups of Inspector references for cameras, the animator, touch buttons and menus.
 * The animator group fires triggers under a "Triggers/" prefix, and the touch group hands its
 * buttons to a RiderInput.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class WNetriumSystemCameras
{
    public WCam riderCam;
    public Camera trailCam;
    public Camera trailRef;
    public Transform eyeTarget;
}
[System.Serializable]
public class WNetriumSystemAnim
{
    public Animator anim;

    public void Action(string action)
    {
        anim.SetTrigger("Triggers/" + action);
    }

}
[System.Serializable]
public class WNetriumSystemTouchInput
{
    public WTouchButton up;
    public WTouchButton down;
    public WTouchButton left;
	public WTouchButton right;
    public WTouchButton jump;
    public WTouchButton dash;
    public WTouchButton turn;
    public WTouchButton tag;
    public WTouchButton pause;
    /// <summary>
    /// Must run before the input reads its touch fields; right and up fill each axis's plus side,
    /// left and down the minus side.
    /// </summary>
    public void Init(RiderInput input)
    {
        input.t_movement.x.plus = right;
		input.t_movement.x.minus = left;
		input.t_movement.y.plus = up;
		input.t_movement.y.minus = down;
        input.t_jump = jump;
        input.t_dash = dash;
        input.t_turn = turn;
        input.t_tag = tag;
        input.t_pause = pause;
    }

}
[System.Serializable]
public class WNetriumSystemUI
{
    public WMenu pauseBG;
    public WMenu pauseMenu;
    public WMenu timeUp;
    public WMenu gameOver;
}
