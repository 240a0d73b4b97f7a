/*
 * Links this switch point to the start point used as its exit.
 */
using UnityEngine;

public class WNetriumSwitchPoint : MonoBehaviour
{
    public WNetriumStartPoint exitPoint;
}
