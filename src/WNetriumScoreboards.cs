/*
 * Holds an array of scoreboards assigned on this component.
 */
using UnityEngine;

public class WNetriumScoreboards : MonoBehaviour
{
    public WScoreboard[] scoreboards;
}
