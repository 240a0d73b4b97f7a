using System;
using UnityEngine;

//Basically just a splurge of variables/instantiation of data structures. This is where all the action is. Woo.
[Serializable]
public class WInput
{
    public WButton[] buttons;
    public WStick[] sticks;
    public WAxis[] axes;
    public WDPad[] DPads;
    public WButton[] keys;
    /// <summary>
    /// Static, so one profile is shared by every WInput instance rather than stored per device set.
    /// </summary>
    public static AndroidControllerProfile controllerProfile;

    public enum AndroidControllerProfile // Set up defaults for using MOGA/Ouya/etc.
    {
        xbox,
        ctrl
    }
}
