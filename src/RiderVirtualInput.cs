/*
 * Plain holders for one frame of input state, grouped by rider action. Each entry starts null
 * until Init creates it, so Init has to run before any field is read.
 */
using UnityEngine;

public class RiderVirtualInput
{
    public Vector3 axes;
    public bool isDown;
    public bool wasPressed;
    public bool wasReleased;
}

public class RiderVirtualInputs
{
    public RiderVirtualInput movement;
    public RiderVirtualInput jump;
    public RiderVirtualInput dash;
    public RiderVirtualInput turn;
    public RiderVirtualInput tag;
    public RiderVirtualInput tagPress;

    public void Init()
    {
        movement = new RiderVirtualInput();
        jump = new RiderVirtualInput();
        dash = new RiderVirtualInput();
        turn = new RiderVirtualInput();
        tag = new RiderVirtualInput();
        tagPress = new RiderVirtualInput();
    }
}
