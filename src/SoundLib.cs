using UnityEngine;

public class WSoundLibrary : MonoBehaviour
{
    public WSoundBank[] sfx;
    public WLoopableBank[] loops;

    /// <summary>
    /// An out-of-range bank gives a new empty effect; an out-of-range index in a valid bank falls
    /// back to the first sound, which fails if the bank is empty.
    /// </summary>
    public WSoundEffect Get(int x, int y)
    {
        WSoundEffect se = new WSoundEffect();
        if (x < sfx.Length)
        {
            if (y < sfx[x].sounds.Length)
                se = sfx[x].sounds[y];
            else
                se = sfx[x].sounds[0];
        }
        return se;
    }

    public WLoopable GetLoop(int x, int y)
    {
        WLoopable lp = new WLoopable();
        if (x < loops.Length)
        {
            if (y < loops[x].loops.Length)
                lp = loops[x].loops[y];
            else
                lp = loops[x].loops[0];
        }
        return lp;
    }
}

[System.Serializable]
public class WSoundBank
{
    public string name;
    public WSoundEffect[] sounds;
}

[System.Serializable]
public class WLoopableBank
{
    public string name;
    public WLoopable[] loops;
}
