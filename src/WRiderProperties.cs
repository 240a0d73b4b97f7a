/*
 * Defines the rider's tunable settings as serialized data: colliders, physics multipliers per
 * movement state, trick lists, graffiti and miscellaneous tuning. Each per-state RiderPhysics is
 * scaled by the global one through the RiderPhysicsProperties helpers. RiderPhysics values can
 * also be combined or blended field by field. WRiderTrickControl builds the displayed trick name
 * from a trick and an optional prefix, sets the animator's trick number, then hands itself to
 * WNetriumSystem.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RiderProperties {
	public CapsuleCollider head;
	public CapsuleCollider body;
	public CapsuleCollider crouch;
	public RiderPhysicsProperties physics;
	public WRiderTricks tricks;
	public RiderGraffitiProperties tagging;
	public RiderMiscProperties misc;
	public bool canPause 	= true;
}

[System.Serializable]
public class RiderPhysicsProperties {
	public RiderPhysics global;
	public RiderPhysics ground;
	public RiderPhysics dash;
	public RiderPhysics jump;
	public RiderPhysics air;
	public RiderPhysics grind;
	public RiderPhysics wallride;

	/// <summary>
	/// Each getter multiplies the state's value by global's, so global acts as a shared scale;
	/// ground speed 12 with global speed 1.5 gives 18.
	/// </summary>
	public float Speed(RiderPhysics physics) {
		return physics.speed * global.speed;
	}
	public float Decel(RiderPhysics physics) {
		return physics.decel * global.decel;
	}
	public float SpeedCap(RiderPhysics physics) {
		return physics.speedCap * global.speedCap;
	}
	/// <summary>
	/// Gives a value as a fraction of the state's effective cap: value 15 with speedCap 20 and
	/// global speedCap 1.5 gives 15 / 30 = 0.5.
	/// </summary>
	public float NormByCap(float value, RiderPhysics physics) {
		return value / SpeedCap(physics);
	}
	public float Gravity (RiderPhysics physics) {
		return physics.gravity * global.gravity;
	}
	public float Friction(RiderPhysics physics) {
		return physics.friction * global.friction;
	}
	public float Control(RiderPhysics physics) {
		return physics.control * global.control;
	}
}

[System.Serializable]
public class RiderPhysics {
	public float speed 		= 1;
	public float decel 		= 1;
	public float speedCap 	= 1;
	public float gravity 	= 1;
	public float friction 	= 1;
	public float control 	= 1;

	/// <summary>
	/// Multiplies field by field into a new object and leaves both operands unchanged; a
	/// RiderPhysics with its all-1 defaults multiplies as the identity.
	/// </summary>
	public static RiderPhysics operator*(RiderPhysics a, RiderPhysics b) {
		return new RiderPhysics {gravity = a.gravity * b.gravity,
								control = a.control * b.control,
								friction = a.friction * b.friction,
								speed = a.speed * b.speed,
								decel = a.decel * b.decel,
								speedCap = a.speedCap * b.speedCap};
	}

	/// <summary>
	/// Mathf.Lerp clamps t to 0..1, so t 0.5 between speeds 1 and 3 gives 2, and t 2 still gives 3.
	/// </summary>
	public static RiderPhysics Lerp(RiderPhysics from, RiderPhysics to, float t) {
		return new RiderPhysics {gravity = Mathf.Lerp(from.gravity, to.gravity, t),
								control = Mathf.Lerp(from.control, to.control, t),
								friction = Mathf.Lerp(from.friction, to.friction, t),
								speed = Mathf.Lerp(from.speed, to.speed, t),
								decel = Mathf.Lerp(from.decel, to.decel, t),
								speedCap = Mathf.Lerp(from.speedCap, to.speedCap, t)};
	}
}


[System.Serializable]
public class WRiderTricks {
	public WRiderAirTrick[] grabs;
	public WRiderAirTrick[] flips;
	public WRiderAirTrick special;
	public WRiderGrind[] grinds;
}

[System.Serializable]
public class WRiderTrick {
	public string name;
	/// <summary>
	/// Passes itself with an empty string and false; with a null system the call does nothing.
	/// </summary>
	public void Call(WNetriumSystem sys) {
		if(sys != null) {
			sys.Trick(this, string.Empty, false);
		}
	}
}
[System.Serializable]
public class WRiderAirTrick : WRiderTrick {

}
[System.Serializable]
public class WRiderGrind : WRiderTrick {
	public string fakie;
	public string alleyOop;

	public int footing;
}

/// <summary>
/// name is overwritten on each Trick or Grind call before Call reports this object to system.
/// </summary>
public class WRiderTrickControl : WRiderTrick {
	public float length;
	public bool grab;

	public RiderAnimController anim;
	public WNetriumSystem system;

	public static readonly string p_alleyOop = "Alley-oop";
	public static readonly string p_180 = "180 to Fakie";
	public static readonly string p_halfCab = "Half-Cab";
	public static readonly string p_fakie = "Fakie";
	public static readonly string p_zerospin = "Zerospin";
	/// <summary>
	/// With a prefix, the name is the prefix, a space, then the trick name, so "Fakie" with "Spin"
	/// gives "Fakie Spin". num selects the animation through "Air/Trick Num".
	/// </summary>
	public void Trick(WRiderAirTrick trick, int num = 0, string prefix = "") {
		if(prefix != string.Empty) {
			name = prefix+" "+trick.name;
		}
		else {
			name = trick.name;
		}

		anim.model.SetInteger("Air/Trick Num", num);
		Call(system);
	}
	public void Grind(WRiderGrind grind, int num = 0, string prefix = "") {
		// An alley-oop prefers the grind's alleyOop name, then its fakie name, then its base name.
		// Zerospin uses the fakie name when one is set, and any other prefix keeps the base name.
		if(prefix == p_alleyOop) {
			string grindName = grind.name;
			if(grind.alleyOop != string.Empty) {
				grindName = grind.alleyOop;
			}
			else if(grind.fakie != string.Empty) {
				grindName = grind.fakie;
			}
			name = prefix+" "+grindName;
		}
		else if(prefix != string.Empty) {
			string grindName = grind.name;
			if(prefix == p_zerospin && grind.fakie != string.Empty) {
				grindName = grind.fakie;
			}
			name = prefix+" "+grindName;
		}
		else {
			name = grind.name;
		}

		anim.model.SetInteger("Grind/Grind Num", num);
		anim.footing = grind.footing * anim.stride;
		Call(system);
	}
}

[System.Serializable]
public class RiderGraffitiProperties {
	public Sprite[] stages;
	public float speedFactor = 1;

	public Color sprayColour;
	public int artistNum;
}

[System.Serializable]
public class RiderMiscProperties {
	public LayerMask landableLayers;

	public RiderMiscGround ground;
	public RiderMiscDash dash;
	public RiderMiscAir air;
	public RiderMiscGrind grind;
	public RiderMiscWallride wallride;

	public float hitInvulTime 	= 2;
	public float comboHealFactor = 1;
}

[System.Serializable]
public class RiderMiscGround {
	public float slopeTransitionSpeed;
	public float rollFriction;
	public float groundStickDistance = 2.5f;
	public float groundStickDelta = 0.15f;
	public float driftControl = 0.5f;
	public float reverseFactor = 0.75f;
	public float upstairsSpeedFactor = 0.25f;
	public float grabbedSpeedFactor = 0.5f;
	public float vertJumpThreshold = 0.5f;
}

[System.Serializable]
public class RiderMiscDash {
	public RiderDashProperties ground;
	public RiderDashProperties air;
	public RiderDashProperties grind;
	public RiderDashProperties wallride;

	public float gainFactor = 1;
	public float trickThreshold = 0.35f;
	public float cleanTrickBonus = 0.5f;
	public float dashCap = 1.5f;
	public float autoDashSeconds = 2;

	/// <summary>
	/// These accessors return the per-state values unscaled, unlike the physics getters, which
	/// multiply by global.
	/// </summary>
	public float Increment(RiderDashProperties p) {
		return p.increment;
	}
	public float Gain(RiderDashProperties p) {
		return p.gain;
	}
	public float Decay(RiderDashProperties p) {
		return p.decay;
	}
}

[System.Serializable]
public class RiderDashProperties {
	public float increment = 0.25f;
	public float gain = 1f;
	public float decay = 1f;
}

[System.Serializable]
public class RiderMiscAir {
	public float baseJump;
	public float jumpInfluence;
	public Vector2 trickForce;
	public Vector2 bailThreshold;
	public float cameraOffset;
	public float groundCheckDistance = 1;
	public float trickTime = 1;
	public float grabTimeFactor = 0.35f;
}

[System.Serializable]
public class RiderMiscGrind {
	public SphereCollider trigger;
	public float cameraOffset;
	public float boost = 0.2f;
	public float minExitSpeed = 10;
}

[System.Serializable]
public class RiderMiscWallride {
	public SphereCollider trigger;
	public float minSpeed;
	public Vector2 tolerance;
	public float vaultMinSpeed;
	public float vaultHeight;
	[Range(0, 90)]
	public float vaultCone;
	[Range(0, 90)]
	public float crashCone;
	public float cameraOffset;
	public float boost = 0.1f;
	public float time = 0.5f;
	public float jumpKickback = 5;
}
