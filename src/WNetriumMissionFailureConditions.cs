/*
 * Serializable flags and a time limit that can make a mission fail.
 */
using UnityEngine;

[System.Serializable]
public class WNetriumMissionFailureConditions
{
	public bool landed;
    public bool wasDamaged;
    public float timeLimit;
}
