/*
 * Holds the rider's live state as plain serialized fields with no logic: movement flags, dash
 * meters and timers, combo progress, ground and slide raycast hits, health, and the rail, graffiti
 * spots, sprayables and grabbers currently in play.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class RiderStatus {
	public bool pause;

	public int state;

	public RiderPhysics properties;

	public bool invulnerable;

	public float speed;
	public bool fakie;
	public bool drift;
	public bool crouch;

	// dash stuff
	public float dash;
	[HideInInspector]
	public float cappedDash;
	public float canDash;
	public float autoDash;

	public float trickTimer;
	public float wallrideTimer;
	[HideInInspector]
	public float jumpLandTimer;

	public bool inCombo;
	public Vector3 comboStartPoint;
	public int comboScore;

	public RaycastHit ground;
	public RaycastHit slideHit;


	/// <summary>
	/// Range only bounds the inspector slider; code can still set health outside 0 to 100.
	/// </summary>
	[Range(0, 100)]
	public float health 			= 100;


	public GrindableWaypoint currentRail;


	public WGraffitiSpot currentSpot;
	public List<WGraffitiSpot> spots;

	public WSprayable currentSprayable;
	public List<WSprayable> sprayables;

	public List<WMook> grabbedBy;
}
