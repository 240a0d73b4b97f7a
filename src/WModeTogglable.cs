/*
 * Deactivates its GameObject on Awake unless WGame's current game mode is listed in appearIn, so
 * an empty array always hides it.
 */
using UnityEngine;

public class WModeTogglable : MonoBehaviour
{
    public WGame.WGameMode[] appearIn;
    void Awake()
    {
        bool found = false;
        foreach(WGame.WGameMode mode in appearIn)
        {
            if (WGame.game.gameMode == mode)
                found = true;
        }
        if (!found)
            gameObject.SetActive(false);
    }
}
