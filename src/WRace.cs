/*
 * Holds the objective triggers of one race, set in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class WRace : MonoBehaviour
{
    public List<WObjectiveTrigger> triggers;
}
