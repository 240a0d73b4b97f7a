/*
 * Serializable score and combo thresholds for a mission.
 */
using UnityEngine;

[System.Serializable]
public class WNetriumMissionConditions
{
    public int scoreThreshold;
    public int comboThreshold;
}
