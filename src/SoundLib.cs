/*
 * Looks up sound effects and loops by bank and index from arrays set in the inspector, falling
 * back to defaults instead of throwing when an index is out of range.
 */
using UnityEngine;

public class WSoundLibrary : MonoBehaviour
{
    public WSoundBank[] sfx;
    public WLoopableBank[] loops;

    public WSoundEffect Get(int bank, int index)
    {
        WSoundEffect se = new WSoundEffect();
        // When the bank index is past the end, a freshly constructed effect is returned; when the
        // sound index is past the end, the bank's first sound is used instead.
        if (bank < sfx.Length)
        {
            if (index < sfx[bank].sounds.Length)
                se = sfx[bank].sounds[index];
            else
                se = sfx[bank].sounds[0];
        }
        return se;
    }

    public WLoopable GetLoop(int bank, int index)
    {
        WLoopable lp = new WLoopable();
        if (bank < loops.Length)
        {
            if (index < loops[bank].loops.Length)
                lp = loops[bank].loops[index];
            else
                lp = loops[bank].loops[0];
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
