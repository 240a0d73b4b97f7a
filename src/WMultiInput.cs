using System;
using UnityEngine;

/// <summary>
/// One action fed by several devices; it is down, pressed or released when any of them is. Null
/// arrays mark device kinds the action doesn't use.
/// </summary>
[System.Serializable]
public class WMultiInput
{
    public WButton[] buttons;
    public WAxis[] axes;
    public WStick[] sticks;
    public WDPad[] dPads;
    public WTouchButton[] touches;

    public WMultiInput()
    {
    }

    public WMultiInput(WButton[] buttons, WAxis[] axes, WStick[] sticks, WDPad[] dPads, WTouchButton[] touches)
    {
        this.buttons = buttons;
        this.axes = axes;
        this.sticks = sticks;
        this.dPads = dPads;
        this.touches = touches;
    }

    public bool IsDown()
    {
        return Any(b => b.IsDown(), a => a.IsDown(), t => t.IsDown());
    }

    public bool WasPressed()
    {
        return Any(b => b.WasPressed(), a => a.WasPressed(), t => t.WasPressed());
    }

    public bool WasReleased()
    {
        return Any(b => b.WasReleased(), a => a.WasReleased(), t => t.WasReleased());
    }

    bool Any(Func<WButton, bool> button, Func<WAxis, bool> axis, Func<WTouchButton, bool> touch)
    {
        // Every axis takes its state even when an earlier device already answers.
        Update();
        if (buttons != null) foreach (WButton b in buttons) if (b != null && button(b)) return true;
        if (axes != null) foreach (WAxis a in axes) if (a != null && axis(a)) return true;
        if (touches != null) foreach (WTouchButton t in touches) if (t != null && touch(t)) return true;
        return false;
    }

    /// <summary>
    /// Sticks and pads summed as (x, 0, y), at most 1 long.
    /// </summary>
    public Vector3 MoveXZ()
    {
        Vector2 m = Vector2.zero;
        if (sticks != null) foreach (WStick s in sticks) if (s != null) m += s.Value();
        if (dPads != null) foreach (WDPad d in dPads) if (d != null) m += d.Value();
        return Vector3.ClampMagnitude(new Vector3(m.x, 0f, m.y), 1f);
    }

    /// <summary>
    /// Takes this frame's state of the axes; reading does the same, so calling this is optional.
    /// </summary>
    public void Update()
    {
        if (axes != null) foreach (WAxis a in axes) if (a != null) a.Update();
        if (dPads != null) foreach (WDPad d in dPads) if (d != null) d.x.Update();
        if (dPads != null) foreach (WDPad d in dPads) if (d != null) d.y.Update();
    }
}
