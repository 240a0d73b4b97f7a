/*
 * Runs one player rider as an integer state machine on a Rigidbody. Update copies controller and
 * touch input into virtual inputs and acts on button edges. FixedUpdate runs the physics for the
 * current state, then combo scoring, animator blend values and sounds. LateUpdate drives the
 * trails. The rider state is a base (air 0, ground 100, rail 200, wall 300) plus an optional
 * modifier (tagging, vault, damage). Trigger and collision callbacks switch it through Land,
 * Grind, Wallride, Vault and Crash. Most data lives in the shared RiderStatus and in the system
 * object, and PreInit must run before anything else, because Init wires the references every later
 * method reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

/// <summary>
/// Most public references are set in the inspector; Init replaces cam with the system's rider
/// camera and fetches rigidBody itself.
/// </summary>
public class WRider : MonoBehaviour
{
    private WGame game;

    // Collision and transform
    public Rigidbody rigidBody;
    /// <summary>
    /// The game controller. Every HUD, sound, score and mode call goes through it, and PreInit
    /// refuses to start without it.
    /// </summary>
    public WNetriumSystem system;
    public WCam cam;
    /// <summary>
    /// Tuning data: physics profiles, dash and wallride settings, trick lists and the collider
    /// references that Hitbox toggles.
    /// </summary>
    public RiderProperties handling;
    /// <summary>
    /// Shared runtime status: state number, dash, timers, ground hit, lists of nearby spots and
    /// sprayables, combo and health.
    /// </summary>
    public RiderStatus state;
    public RiderAnimController anim;
    public WRiderAudio sound;

    // Non-ordered states
    private const int s_inAir = 0;

    // Ordered states
    private const int s_onGround = 100;
    /// <summary>
    /// The ordered base states can be compared with &lt; and &gt;=; anything below s_Damage counts
    /// as not hurt.
    /// </summary>
    private const int s_onRail = 200;
    /// <summary>
    /// While on a wall the rider is held up by wallrideTimer; it falls off when the forward raycast
    /// in PhysUpdate stops hitting the wall.
    /// </summary>
    private const int s_onWall = 300;

    /// <summary>
    /// Used only as a modifier through ChangeState(-1, s_Tagging), so the stored state is exactly
    /// 1000 while tagging a spot.
    /// </summary>
    private const int s_Tagging = 1000;

    /// <summary>
    /// Vault sits between wall and tagging, so it is still below s_Damage and the hazard and
    /// collision checks treat it as unhurt.
    /// </summary>
    private const int s_Vault = 350;

    /// <summary>
    /// Added on top of a base state, e.g. 10000 is damaged in the air and 10100 damaged on the
    /// ground; state - s_Damage recovers the base, as PhysUpdate does.
    /// </summary>
    private const int s_Damage = 10000;

    // Input
    private RiderInput input;
    /// <summary>
    /// Per-frame copy of the buttons and stick that both controller input and touch gestures write
    /// into, so the rest of the class reads one source.
    /// </summary>
    private RiderVirtualInputs vinput;

    // Helpers
    private WRiderTrickControl trickControl;

    // Physics calc things
    private float grindDir = 1f;
    /// <summary>
    /// Raw rigidbody velocity, refreshed at the start of each PhysUpdate.
    /// </summary>
    private WVelocity vel;
    /// <summary>
    /// Game velocity: the rigidbody velocity minus this step's gravity vector, stored at the end of
    /// PhysUpdate and used for speed readouts and caps.
    /// </summary>
    private WVelocity gVel;
    /// <summary>
    /// gVel with the vertical part removed in world space; it is updated from the previous step's
    /// gVel at the top of PhysUpdate.
    /// </summary>
    private WVelocity flat;
    /// <summary>
    /// gVel flattened relative to the rider transform, so on slopes it follows the rider's own
    /// plane rather than world horizontal.
    /// </summary>
    private WVelocity rFlat;

    /// <summary>
    /// Checkpoint pose written by StorePosRot and read back by RestorePosRot.
    /// </summary>
    private Vector3 storedPos;
    private Quaternion storedRot;
    private Vector3 storedVel;

    private Vector3 targetDir; // What is our target velocity vector?
    /// <summary>
    /// Unlike targetDir this is flattened before clamping, so its magnitude never exceeds 1.
    /// </summary>
    private Vector3 fTarget; // What is our target velocity vector (relative to flat camera rotation)?
    private Vector3 steer; // Stick axes relative to us
    private Quaternion targetRot; // Forward, Up
    /// <summary>
    /// Screen position where the first touch began; later frames measure the virtual joystick from
    /// it.
    /// </summary>
    private Vector2 touchBase = Vector2.zero;

    /// <summary>
    /// Cached transform, assigned in Init; the WVelocity constructors there already read
    /// tf.forward, so it must be set first.
    /// </summary>
    private Transform tf;
    /// <summary>
    /// Free-floating point the camera orbits. States move it (rail, wall, air, graffiti) while
    /// selfOrbit stays on the rig.
    /// </summary>
    private Transform camOrbit;
    /// <summary>
    /// The camera target on the rider rig, used as camOrbit's resting position.
    /// </summary>
    private Transform selfOrbit;

    // Graffiti
    private WGraffiti graffiti;

    // Blend tree bits
    private float grindTimer;
    /// <summary>
    /// Grind trigger radius captured in Init. PhysUpdate rebuilds the live radius from it each
    /// step, so it must be read before the first physics step.
    /// </summary>
    private float grindRadius;
    private float brake;
    private float ride;
    private float rRide;
    private float brakeTurn;
    /// <summary>
    /// Set to 1 by a sparked DashIncrement and counted down each physics step; it adds to ride, so
    /// a fresh dash counts as riding even with the stick released.
    /// </summary>
    private float dashAction;
    /// <summary>
    /// Animator action timer: Action sets 1 + time. A time of -2 gives -1, which BlendUpdate holds
    /// until ActionCancel. Values above 1 count down, values in (0,1] follow trickTimer or fade,
    /// and 0 means no action, which canStep, Turn and Stride require.
    /// </summary>
    private float action;
    private float dust;
    /// <summary>
    /// Recomputed every physics step. S_Ride plays step sounds only when true, and DashWindow opens
    /// a dash window only while canDash (derived from it) holds.
    /// </summary>
    private bool canStep;
    private bool canDash;
    /// <summary>
    /// Turn held in the air. Landing, grinding or wallriding with it set performs a 180 through
    /// TurnLand.
    /// </summary>
    private bool turnLand;
    private bool drawing;
    /// <summary>
    /// True while grounded inside a "Vert" trigger. It lowers ground-stick tolerance, removes dash
    /// decay and changes jumps and friction.
    /// </summary>
    private bool vert;
    /// <summary>
    /// Set by GroundJump when leaving a steep vert surface. Air physics then keeps the rider in the
    /// ramp plane until landing, grinding or a panic clears it.
    /// </summary>
    private bool vertAir;
    private bool grabbed;
    /// <summary>
    /// Only changed through Stairs(), which also swaps sounds and the animator bool.
    /// </summary>
    private bool stairs;

    // Health
    private float baseHealth;

    // Used for force vs kinematic
    private Vector3 oneFrameAgo;

    /// <summary>
    /// Entry point for the rider: the object disables itself instead of initialising unless system
    /// exists and reports allOK.
    /// </summary>
    public void PreInit()
    {
        bool ok = false;
        if (system != null)
        {
            if (system.allOK)
            {
                ok = true;
            }
            else
            {
                Debug.LogError("Game controller not properly initialised. Disabling.");
            }
        }
        else
        {
            Debug.LogError("Player not wired up to any game controller. Disabling.");
        }
        if (!ok)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// Wiring order matters: tf and input come first, later blocks read the system's cameras, sound
    /// and graffiti, and the camera orbit point is created last from the orbit target.
    /// </summary>
    private void Init()
    {
        UnitySucks();

        // Input init
        tf = transform;
        // Rewired-backed input owned by the system; InputUpdate reads only its enabled flag and
        // button states.
        input = system.input;
        vinput = new RiderVirtualInputs();
        vinput.Init();

        // Sound init
        sound.sfx = system.sound.physics.sfx;
        sound.loops = system.sound.physics.loops;

        // Camera init
        cam = system.cameras.riderCam;

        // Graffiti init
        graffiti = system.graffiti;
        graffiti.rider = this;

        // FX init
        anim.effects.trailCam = system.cameras.trailCam;
        anim.effects.trailReferenceCam = system.cameras.trailRef;

        // Physics init
        grindRadius = handling.misc.grind.trigger.radius;

        // Physics init
        rigidBody = GetComponent<Rigidbody>();

        // Animation init
        anim.Init(gameObject.name);
        // Heal clamps against this starting value, and the HUD gets health as a fraction of 100.
        baseHealth = state.health;
        system.HUD.InitHealth(state.health / 100f);

        // Hook up to game controller and vice versa
        system.rider = this;

        // Initial physics values;
        vel = new WVelocity(tf.forward);
        // All four velocity trackers start pointing along the rider's facing, so the first step's
        // direction-based maths has a defined direction.
        flat = new WVelocity(tf.forward);
        rFlat = new WVelocity(tf.forward);
        gVel = new WVelocity(tf.forward);

        // List objects
        state.spots = new List<WGraffitiSpot>();
        state.sprayables = new List<WSprayable>();
        state.grabbedBy = new List<WMook>();

        // Helpers
        trickControl = new WRiderTrickControl();
        trickControl.system = system;
        trickControl.anim = anim;

        // A new "Cam Orbit Point" object is made a sibling of the original orbit target with the
        // same local pose, and the camera is retargeted to it. That frees camOrbit to move for
        // rails, walls and graffiti while selfOrbit stays fixed.
        selfOrbit = cam.orbit.target.transform;
        GameObject g = new GameObject("Cam Orbit Point");
        camOrbit = g.transform;
        camOrbit.SetParent(selfOrbit.parent);
        camOrbit.localPosition = selfOrbit.localPosition;
        camOrbit.localRotation = selfOrbit.localRotation;
        cam.orbit.target = camOrbit.gameObject;
    }

    public void StartPoint(WNetriumStartPoint startPoint)
    {
        // Placement uses tf, so Init must already have run.
        transform.position = startPoint.transform.position;
        transform.rotation = startPoint.transform.rotation;
        // startVelocity is authored in the start point's local axes and converted to world using
        // the rotation just copied.
        Vector3 startVel = tf.TransformVector(startPoint.startVelocity);
        // A zero start velocity leaves the rider where it was placed; anything else launches it
        // airborne through Jump.
        if (startVel != Vector3.zero)
        {
            Jump(startVel);
        }
    }

    public void Remove()
    {
        // Each trail object, and its second trail where there is one, is destroyed explicitly
        // before the rider object.
        foreach (RiderTrail trail in anim.effects.trails)
        {
            Destroy(trail.trail.gameObject);
            if (trail.trail2) { Destroy(trail.trail2.gameObject); }
        }
        Destroy(gameObject);
    }

    // ----------TRIGGERS----------

    void OnTriggerEnter(Collider other)
    {
        // First, check anything that can happen no matter what state we are in.
        if (state.state < s_Damage && other.tag == "Hazard")
        {
            // Hazards are ignored while already damaged. Otherwise they deal 10 with knockdown and
            // no extra invulnerability coroutine; Damage itself does nothing while invulnerable.
            Damage(10f, true, false);
        }

        // Now do stuff
        switch (other.tag)
        {
            case "Foliage":
                system.Effect(
                    system.fx_leaves,
                    handling.body.transform.position,
                    Quaternion.identity
                );
                break;
            case "Objective":
                // Adventure mode takes precedence; race receives the objective only when there is
                // no adventure.
                if (system.adventure)
                {
                    system.adventure.Trigger(other.GetComponent<WObjectiveTrigger>());
                }
                else if (system.race)
                {
                    system.race.Trigger(other.GetComponent<WObjectiveTrigger>());
                }
                break;
            case "Hint":
                // A Hint-tagged trigger without the hint component is ignored.
                WNetriumTutorialHint h = other.GetComponent<WNetriumTutorialHint>();
                if (h)
                {
                    h.Hint();
                }
                break;
            case "Switch Point":
                system.adventure.OpenRiderMenu(other.GetComponent<WNetriumSwitchPoint>());
                break;
            case "Dialogue":
                WDialogueSequence d = other.GetComponent<WDialogueSequence>();
                // The dialogue trigger is disabled before playback so the sequence cannot fire
                // again on the next enter.
                other.gameObject.SetActive(false);
                system.adventure.PlayDialogue(d);
                break;
        }
    }

    /// <summary>
    /// Runs every physics step for every overlapped trigger, so spots and sprayables are re-added
    /// continuously and duplicates are filtered in AddSpot and AddSprayable.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        // Vert check
        if (state.state == s_onGround)
        {
            // vert only turns on while grounded; any trigger stay in another state clears it.
            if (other.tag == "Vert")
            {
                vert = true;
            }
        }
        else
        {
            vert = false;
        }

        // Now state specific stuff
        switch (other.tag)
        {
            case "Graffiti":
                WGraffitiSpot spot = other.GetComponent<WGraffitiSpot>();
                if (spot != null)
                {
                    AddSpot(spot);
                }
                break;
            case "Sprayable":
                WSprayable s = other.GetComponent<WSprayable>();
                if (s != null)
                {
                    AddSprayable(s);
                }
                break;
            case "Mission":
                // Missions launch from any state number except plain air (0), so ground, rail,
                // wall and modified states all start them.
                if (state.state != s_inAir)
                {
                    system.adventure.LaunchMission(other.GetComponent<WNetriumMission>());
                }
                break;
        }
    }

    /// <summary>
    /// Leaving a trigger removes the matching spot or sprayable; Vert is also cleared here
    /// regardless of state.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        // First, check anything that is special
        if (other.tag == "Vert")
        {
            vert = false;
        }

        // Now do stuff
        if (other.tag == "Graffiti")
        {
            WGraffitiSpot spot = other.GetComponent<WGraffitiSpot>();
            if (spot != null)
            {
                RemoveSpot(spot);
                state.spots.Sort(ByDistance);
            }
        }
        if (other.tag == "Sprayable")
        {
            WSprayable s = other.GetComponent<WSprayable>();
            if (s != null)
            {
                RemoveSprayable(s);
            }
        }
    }

    /// <summary>
    /// Lists are kept sorted nearest-first by distance at the moment of sorting, so index 0 is the
    /// target InputUpdate and Graffiti use. The order goes stale as the rider moves until the next
    /// add or remove.
    /// </summary>
    private void RemoveSpot(WGraffitiSpot spot)
    {
        if (state.spots.Contains(spot))
        {
            state.spots.Remove(spot);
            state.spots.Sort(ByDistance);
        }
    }

    /// <summary>
    /// Finished spots are never added, and a spot already present is left alone.
    /// </summary>
    private void AddSpot(WGraffitiSpot spot)
    {
        if (!(spot.done || state.spots.Contains(spot)))
        {
            state.spots.Add(spot);
            state.spots.Sort(ByDistance);
        }
    }

    public void RemoveSprayable(WSprayable s)
    {
        if (state.sprayables.Contains(s))
        {
            // InputUpdate always sprays sprayables[0], so removing the head first stops any spray
            // aimed at it.
            if (s == state.sprayables[0])
            { Spray(false, null); }
            state.sprayables.Remove(s);
            state.sprayables.Sort(ByDistance);
        }
    }

    private void AddSprayable(WSprayable s)
    {
        if (!(s.done || state.sprayables.Contains(s)))
        {
            state.sprayables.Add(s);
            state.sprayables.Sort(ByDistance);
        }
    }

    private void Spray(bool on, WSprayable s)
    {
        graffiti.Spray(on, s, this);
    }

    /// <summary>
    /// Enters tagging on a spot: locks the camera near it, switches to state 1000 and disables the
    /// head hitbox. Re-calling with the current spot does nothing.
    /// </summary>
    private void GetSpot(WGraffitiSpot spot)
    {
        if (spot != state.currentSpot)
        {
            graffiti.bar.GetSpot(spot);
            state.currentSpot = spot;
            // Animator angle is the negated vertical component of the spot's facing, so a wall
            // facing straight out gives 0.
            anim.model.SetFloat(
                "Graffiti/Angle",
                -state.currentSpot.transform.forward.y
            );
            // Time -2 makes action -1, which BlendUpdate holds until LeaveSpot's ActionCancel;
            // action <= 0 still allows the graffiti toggle in InputUpdate.
            Action("Graffiti/Init", -2);

            // The camera pivot sits 30% of the way from the spot toward its lock point.
            camOrbit.position = Vector3.Lerp(
                spot.transform.position,
                spot.lockPoint.position,
                0.3f
            );
            // A base of -1 skips the animator state triggers and stores 0 + s_Tagging.
            ChangeState(-1, s_Tagging);
            Hitbox(false, true, false);

            system.HUD.elements.Enable(true, true, false, false, true);
            // Spots that don't override their sprites take their stages from the rider's handling
            // settings.
            if (!spot.overrideSprites)
            {
                spot.stages = handling.tagging.stages;
            }
            spot.taggedBy = this;
        }
    }

    /// <summary>
    /// Returns from tagging to ground state 100 without the Land trigger, restores the camera pivot
    /// and colliders, and picks HUD elements by game mode and active mission.
    /// </summary>
    private void LeaveSpot()
    {
        graffiti.LeaveSpot();
        ActionCancel();
        state.currentSpot = null;
        camOrbit.position = selfOrbit.position;
        camOrbit.rotation = selfOrbit.rotation;
        ChangeState(-1, s_onGround);
        Hitbox(true, true, false);
        if (WGame.game.gameMode == WGame.WGameMode.adventure)
        {
            if (system.adventure.currentMission != null)
            {
                system.HUD.elements.Enable(true, false, true, true, true);
            }
            else
            {
                system.HUD.elements.Enable(true, false, false, true, true);
            }
        }
        else
        {
            system.HUD.elements.Enable(true, true, true, true, true);
        }
    }

    /// <summary>
    /// Compares squared distances to the rider; this avoids square roots and gives the same
    /// ascending order.
    /// </summary>
    private int ByDistance(WGraffitiSpot s1, WGraffitiSpot s2)
    {
        float comparer1 = (tf.position - s1.transform.position).sqrMagnitude;
        float comparer2 = (tf.position - s2.transform.position).sqrMagnitude;
        return comparer1.CompareTo(comparer2);
    }

    private int ByDistance(WSprayable s1, WSprayable s2)
    {
        float comparer1 = (tf.position - s1.transform.position).sqrMagnitude;
        float comparer2 = (tf.position - s2.transform.position).sqrMagnitude;
        return comparer1.CompareTo(comparer2);
    }

    /// <summary>
    /// Three paths. done: drop the spot, leave, make the body dynamic. leave: re-show the marker if
    /// the pattern is unfinished, then leave. Otherwise: snap to the nearest spot's lock point and
    /// start tagging. graffiti.Toggle is called on every path.
    /// </summary>
    private void Graffiti(bool leave, bool done = false)
    {
        if (done)
        {
            RemoveSpot(state.currentSpot);
            LeaveSpot();
            rigidBody.isKinematic = false;
            graffiti.Toggle();
        }
        else
        {
            if (leave)
            {
                // A spot left with pattern below 1 gets its marker back so it can be found again.
                if (state.currentSpot.pattern.value < 1)
                {
                    state.currentSpot.Marker(true);
                }
                LeaveSpot();
            }
            else
            {
                // The nearest collected spot is used; callers check that spots is not empty before
                // entering.
                WGraffitiSpot spot = state.spots[0];
                tf.position = spot.lockPoint.position;
                tf.rotation = spot.lockPoint.rotation;
                GetSpot(spot);
                spot.Marker(false);
            }
            // The body is kinematic while tagging, which makes GameUpdate skip PhysUpdate
            // entirely.
            rigidBody.isKinematic = !leave;
            graffiti.Toggle();
        }
    }

    // ---------- INPUT ----------

    private void Update()
    {
        GetInput();
    }

    /// <summary>
    /// Input is read in Update, once per rendered frame; FixedUpdate reads the resulting flags, so
    /// a press is seen by every physics step until the next Update overwrites it.
    /// </summary>
    private void GetInput()
    {
        if (input.enabled)
        {
            InputUpdate();
        }
    }

    /// <summary>
    /// Enabling goes through a coroutine delayed by a number of frames. Disabling takes effect at
    /// once, clears movement and the tag button, and force-finishes any tagging in progress.
    /// </summary>
    public void EnableInput(bool enabled = true, int delay = 0)
    {
        if (enabled)
        {
            system.StartCoroutine(EnableInput(delay));
        }
        if (!enabled)
        {
            // Zeroed so the physics doesn't keep steering from the last stick value while input is
            // off.
            targetDir = Vector3.zero;
            fTarget = targetDir;
            vinput.tag.isDown = false;
            if (state.currentSpot)
            {
                Graffiti(false, true); // Graffiti, with the possibility of leaving as if done tagging
            }
            input.enabled = false;
        }
    }

    private IEnumerator EnableInput(int delay)
    {
        // With delay 0 the loop body never runs, and StartCoroutine runs to completion
        // synchronously.
        for (int i = 0; i < delay; i++)
        {
            yield return null;
        }
        input.enabled = enabled;
    }

    /// <summary>
    /// Fills vinput from controller input, lets touch add to it, turns the stick into world target
    /// directions, handles spray and tagging toggles, and otherwise dispatches jump, turn and dash
    /// by state.
    /// </summary>
    private void InputUpdate()
    {
        // Get Rewired input (not physics at the moment, obviously)
        vinput.jump.isDown = input.jump.IsDown();
        vinput.jump.wasPressed = input.jump.WasPressed();

        vinput.dash.isDown = input.dash.IsDown();
        vinput.dash.wasPressed = input.dash.WasPressed();

        vinput.turn.isDown = input.turn.IsDown();
        vinput.turn.wasPressed = input.turn.WasPressed();

        vinput.tag.isDown = input.tag.IsDown();
        vinput.tag.wasPressed = input.tag.WasPressed();
        vinput.tag.wasReleased = input.tag.WasReleased();

        vinput.tagPress.isDown = input.tagPress.IsDown();
        vinput.tagPress.wasPressed = input.tagPress.WasPressed();

        // Controller axes are written first; TouchInputUpdate then adds its joystick on top and
        // clamps the sum.
        vinput.movement.axes = input.movement.MoveXZ();
        TouchInputUpdate();

        // Result
        targetDir = cam.transform.rotation * vinput.movement.axes;
        // targetDir is clamped before flattening against the rider transform, so its length can
        // come out below the stick magnitude on a tilted rider.
        targetDir = Vector3.ClampMagnitude(targetDir, 1);
        targetDir = WGame.Flatten(targetDir, transform);

        // fTarget uses the camera's flat rotation rather than its full rotation, so camera pitch
        // doesn't shorten it.
        fTarget = cam.movement.flatRot * vinput.movement.axes;
        fTarget = WGame.Flatten(fTarget);
        fTarget = Vector3.ClampMagnitude(fTarget, 1);

        // Sprayables take priority over graffiti spots; invulnerability blocks both.
        if (state.sprayables.Count > 0 && !state.invulnerable)
        {
            // Acts only on a press or release edge. GraffitiCheck is true on the press frame and
            // false on release, so spraying starts and stops with the button.
            if (vinput.tag.wasPressed | vinput.tag.wasReleased)
            {
                Spray(GraffitiCheck(), state.sprayables[0]);
            }
        }
        else
        {
            // A spot can be entered or left only from ground or tagging state, with no running
            // action (action <= 0, which includes the held -1 from tagging).
            bool canToggle = (state.spots.Count > 0 &&
            (state.state == s_onGround | state.state == s_Tagging) &&
            action <= 0);
            if (canToggle && GraffitiCheck() != graffiti.onscreen)
            {
                // Passing onscreen as leave means: already on screen, so leave; not on screen, so
                // enter.
                Graffiti(graffiti.onscreen);
            }
        }

        // While tagging, only the tag press reaches graffiti, and none of the movement actions
        // below run.
        if (graffiti.onscreen)
        {
            graffiti.wasPressed = vinput.tagPress.wasPressed;
            graffiti.isDown = vinput.tagPress.isDown;
        }
        else
        {
            RiderVirtualInput jump = vinput.jump;
            RiderVirtualInput turn = vinput.turn;
            RiderVirtualInput dash = vinput.dash;

            // Ground Actions
            if (state.state == s_onGround)
            {
                // Jump + Turn
                if (jump.wasPressed)
                {
                    // Jump wins over turn when both are pressed in the same frame.
                    GroundJump();
                }
                else if (turn.wasPressed)
                {
                    Turn();
                }
                // Dashable + Autodash
                if (dash.wasPressed)
                {
                    // A press only dashes inside an open dash window (canDash > 0, opened by
                    // DashWindow), and DashIncrement closes the window, so each window gives one
                    // increment.
                    if (state.canDash > 0)
                    {
                        DashIncrement(handling.misc.dash.ground.increment, true);
                        // Pressing also arms autoDash for a number of seconds. Holding dash then
                        // re-dashes on each new window until the timer runs out; releasing clears
                        // it.
                        state.autoDash = handling.misc.dash.autoDashSeconds;
                    }
                }
                else if (dash.isDown)
                {
                    if (state.canDash > 0 && state.autoDash > 0)
                    {
                        DashIncrement(handling.misc.dash.ground.increment, true);
                    }
                }
                else
                {
                    state.autoDash = 0;
                }
            }

            // Air Actions
            if (state.state == s_inAir)
            {
                // Tricks
                if (dash.wasPressed)
                {
                    // In the air the dash button is the trick button; Trick decides between
                    // special and grab from whether turn is held.
                    Trick(targetDir, true);
                }
                // Holding turn in the air marks the landing (or grind or wallride) as a 180.
                turnLand = turn.isDown;
            }
            else
            {
                turnLand = false;
            }

            // Rail Actions
            if (state.state == s_onRail)
            {
                // Grind Jump
                if (jump.wasPressed)
                {
                    GrindJump();
                }
                else if (turn.wasPressed)
                {
                    Turn();
                }
            }

            // Wall Actions
            if (state.state == s_onWall)
            {
                // Wallride Jump
                if (jump.wasPressed)
                {
                    WallJump();
                }
                else if (turn.wasPressed)
                {
                    Turn();
                }
            }
            
            // All states bools
            if (vinput.tag.isDown && vinput.dash.isDown)
            {
                // Holding tag and dash together recenters the camera, in every state that reaches
                // this point.
                CenterCamera();
            }            
        }
    }

    // Touch input stuff
    private void TouchInputUpdate()
    {
        // Touch gestures are mapped onto the same virtual buttons: one finger is a stick from
        // where it began, two fingers jump or trick, three fingers turn, four or more recenter the
        // camera.
        if (Input.touches.Length > 0)
        {
            Touch[] touches = Input.touches;
            // On the frame a touch begins, its own position is the base; otherwise touchBase from
            // that earlier frame is used.
            Vector3 joystick = WGame.TouchFromPoint(touches[0], touches[0].phase == TouchPhase.Began ? touches[0].position : touchBase);
            // The touch's screen y becomes the stick's forward (z) axis.
            joystick = new Vector3(joystick.x, 0, joystick.y);

            vinput.movement.axes += joystick;
            // Pushing the virtual stick past unit length dashes whenever a dash window is open.
            if (state.canDash > 0 && joystick.sqrMagnitude > 1)
            {
                DashIncrement(handling.misc.dash.ground.increment, true);
            }
            // A finger held within half a unit of its start (squared 0.25) counts as holding tag.
            if (joystick.sqrMagnitude < 0.25f)
            {
                vinput.tag.isDown = true;
            }

            // Dash - Releasing the stick somewhere outside the deadzone will dash.
            if (touches[0].phase == TouchPhase.Began)
            {
                touchBase = touches[0].position;
            }

            // Jump + Trick - Pressing two fingers will jump on the ground,
            // Holding & releasing two fingers like dashing will trick
            if (touches.Length >= 2)
            {
                // A second finger landing acts as a press; two fingers merely held act as holding
                // jump.
                if (touches[0].phase == TouchPhase.Began | touches[1].phase == TouchPhase.Began)
                {
                    if (state.state == s_inAir)
                    {
                        // In the air, a new second finger during a grab (trickTimer >= 1) means
                        // turn. Otherwise it means a trick press, unless a jump press is already
                        // set this frame.
                        if (state.trickTimer >= 1)
                        {
                            vinput.turn.isDown = true;
                        }
                        else if (!vinput.jump.wasPressed)
                        {
                            vinput.dash.wasPressed = true;
                        }
                    }
                    else
                    {
                        // Off the air state, a new second finger is a jump press.
                        vinput.jump.wasPressed = true;
                    }
                }
                else
                {
                    vinput.jump.isDown = true;
                }

                if (graffiti.onscreen)
                {
                    vinput.tagPress.isDown = true;
                }
            }

            // Turn - With a third finger
            if (touches.Length == 3)
            {
                vinput.turn.isDown = true;
            }

            // Camera Center
            if (touches.Length >= 4)
            {
                CenterCamera();
            }
        }
        // Clamping after touch input is added keeps controller and touch together within unit
        // length.
        vinput.movement.axes = Vector3.ClampMagnitude(vinput.movement.axes, 1);
    }

    public void Pause(bool pause)
    {
        cam.Pause(pause);
        sound.Pause(pause);
        // Unpausing re-enables input one frame later; pausing disables it immediately, which also
        // ends any tagging.
        EnableInput(!pause, 1);
    }

    private void FixedUpdate()
    {
        // While the system is paused no physics, graffiti, combo, animation or sound updates run.
        if (!system.state.pause)
        {
            GameUpdate();
        }
    }

    /// <summary>
    /// Tag held counts as wanting to tag only while not invulnerable, so a damaged rider is pushed
    /// out of tagging.
    /// </summary>
    private bool GraffitiCheck()
    {
        return vinput.tag.isDown && !state.invulnerable;
    }

    private void GameUpdate()
    {
        // State actions
        if (!rigidBody.isKinematic)
        {
            // The body is only kinematic while tagging; there, physics is skipped and ride, brake
            // and the dash window are zeroed so the animator rests.
            PhysUpdate();
        }
        else
        {
            state.canDash = 0f;
            ride = 0f;
            brake = 0f;
            anim.model.SetFloat("Ride", 0);
        }

        // Graffiti
        if (graffiti.onscreen)
        {
            float press = 0f;
            // A finished spot forces a leave, either when graffiti reports running or when the
            // player releases tag.
            if (state.currentSpot.done)
            {
                // Graffiti done. Force leave.
                if (graffiti.running || GraffitiCheck() != graffiti.onscreen)
                {
                    // Leaving through the done path drops the spot from the list so it isn't
                    // offered again.
                    Graffiti(false, true);
                }
            }
            else if (graffiti.inZone)
            {
                // We're in the paint zone. Now tag.
                if (graffiti.isDown)
                {
                    anim.model.SetFloat("Random", Random.Range(0, 1f));
                    press = 1f;
                    // drawing makes the Draw action and emote fire once per continuous press
                    // instead of every step.
                    if (!drawing)
                    {
                        Action("Graffiti/Draw", -2);
                        anim.Emote("Draw", 1f, false);
                        drawing = true;
                    }
                }
                else
                {
                    drawing = false;
                }
            }
            else
            {
                drawing = false;
            }
            // Press is 1 only on steps with the button held inside the paint zone.
            anim.model.SetFloat("Graffiti/Press", press);
        }

        if (state.inCombo)
        {
            // The cast binds before the division, so this is integer division: a rider 45.7 units
            // from the start point gains 45 / 20 = 2 points this step.
            state.comboScore += (int)Vector3.Distance(state.comboStartPoint, tf.position) / 20;
            // The start point creeps 1% per step toward the rider, so a rider that stops earns
            // less each step and eventually nothing.
            state.comboStartPoint = Vector3.Lerp(
                state.comboStartPoint,
                tf.position,
                0.01f
            );
            if (system.state.canScore)
            {
                system.InCombo(state.comboScore);
            }
        }
        // autoDash counts down each physics step (see InputUpdate's dash handling).
        state.autoDash = WGame.Countdown(state.autoDash, 1);

        // Animate movement and sounds
        AnimUpdate();
        // Animation and sound run after physics so they read this step's velocities and state.
        SoundUpdate();
    }

    private void LateUpdate()
    {
        // Trails update after all animation for the frame.
        TrailUpdate();
    }

    private void SoundUpdate()
    {
        // Speed as a fraction of the current profile's speed cap; it drives most volumes and
        // pitches below.
        float globalSpeedFactor = gVel.speed / state.properties.speedCap;

        // Tire noise - Gravel, or brake squeal
        if (state.state == s_onGround)
        {
            if (stairs)
            {
                // Horizontal velocity against the stair normal: positive when moving down the
                // steps, negative going up, which silences the stairs loop.
                float slopeSpeed = Vector3.Dot(flat.raw, state.ground.normal);
                // Normalised speed is doubled, so half the dash cap already gives full volume.
                float volume = handling.physics.NormByCap(state.speed, handling.physics.dash) / 0.5f;
                // Pitch spans 0 to 3 and volume is scaled by the same slope term, so slow or
                // uphill movement drops below the 0.2 cut-off.
                float pitch = Mathf.Clamp01(volume * slopeSpeed) * 3;
                volume *= slopeSpeed;
                if (volume > 0.2f)
                {
                    if (!sound.sources.body2.isPlaying)
                    {
                        sound.Loop(
                            sound.l_stairs,
                            sound.sources.body2
                        );
                    }
                    sound.UpdateSource(
                        sound.sources.body2,
                        volume * 0.75f,
                        pitch,
                        0.2f
                    );
                    anim.Dust(volume * 0.25f, gVel.dir);
                }
                else
                {
                    sound.Stop(sound.sources.body2);
                }
            }
            else
            {
                // The skid level comes from the animator's smoothed Brake value, not the raw brake
                // input.
                float skidVolume = anim.model.GetFloat("Brake");
                if (skidVolume > 0.5f | state.drift)
                {
                    float vol = Mathf.Clamp01(skidVolume);
                    if (state.drift)
                    {
                        // Drifting always skids at 0.75 before the speed scaling below.
                        vol = 0.75f;
                    }
                    vol *= globalSpeedFactor;
                    if (vol > 0.2f)
                    {
                        if (!sound.sources.body2.isPlaying)
                        {
                            sound.Loop(
                                sound.l_brake,
                                sound.sources.body2
                            );
                        }
                        // Pitch is twice the volume, so faster skids sound higher.
                        sound.UpdateSource(
                            sound.sources.body2,
                            Mathf.Clamp01(vol),
                            vol / 0.5f,
                            0.1f
                        );
                    }
                    else
                    {
                        sound.Stop(sound.sources.body2);
                    }
                }
                else
                {
                    sound.Stop(sound.sources.body2);
                }

                // Roll sound
                float pitch = Mathf.Clamp(globalSpeedFactor, 0.5f, 1.5f);
                // Each foot's pitch moves 10% toward the speed-based target per step, between 0.5
                // and 1.5.
                float left = Mathf.Lerp(sound.sources.footL.pitch, pitch, 0.1f);
                float right = Mathf.Lerp(sound.sources.footR.pitch, pitch, 0.1f);
                sound.UpdateSource(
                    sound.sources.footL,
                    1f,
                    left,
                    0.2f
                );
                sound.UpdateSource(
                    sound.sources.footR,
                    1f,
                    right,
                    0.2f
                );
            }
        }
        else if (state.state == s_inAir)
        {
            // Nothing rolls in the air, so body and both foot sources stop.
            sound.Stop(sound.sources.body2);
            sound.Stop(sound.sources.footL);
            sound.Stop(sound.sources.footR);
        }
        else
        {
            sound.Stop(sound.sources.body2);
            // Rail, wall and any modified state: foot loops follow raw speed for volume and
            // clamped speed for pitch.
            float railPitch = globalSpeedFactor;
            if (state.state == s_onRail)
            {
                // The grind sound is refreshed with the current footing only on rails; wallride
                // uses the loops started in Wallride.
                sound.Grind(anim.footing, false, false);
            }
            railPitch = Mathf.Clamp(railPitch, 0.25f, 1.5f);
            sound.UpdateSource(
                sound.sources.footL,
                globalSpeedFactor,
                railPitch,
                0.15f
            );
            sound.UpdateSource(
                sound.sources.footR,
                globalSpeedFactor,
                railPitch,
                0.15f
            );
        }
    }

    private void TrailUpdate()
    {
        foreach (RiderTrail trail in anim.effects.trails)
        {
            trail.trail.enabled = !system.state.pause;
            if (!system.state.pause)
            {
                // Trail strength is normalised speed times dash, clamped to 0..1; paused trails
                // are disabled and not updated.
                float gain = Mathf.Clamp01(handling.physics.NormByCap(state.speed, handling.physics.dash) * state.dash);
                trail.Update(gain);
            }
        }
    }

    // Blendtree things
    private void BlendUpdate()
    {
        // Basic ground
        if (state.state == s_onGround)
        {
            // Idle builds up only when almost stationary with no stick input; any movement snaps
            // it back to 0.
            if (rFlat.speed + ride < 0.25f)
            {
                // Lerping by fixedDeltaTime/10 each step makes idle approach 1 slowly.
                anim.idle = Mathf.Lerp(anim.idle, 1, Time.fixedDeltaTime / 10f);
            }
            else
            {
                anim.idle = 0;
            }
            // A fresh dash (dashAction) pushes the dash blend up even before the stored dash
            // changes.
            anim.EaseOutLerp("Dash", Mathf.Clamp01(state.dash + dashAction), 0.1f);
            anim.EaseOutLerp("Air/Jump", state.jumpLandTimer, 0.4f);
            anim.EaseOutLerp("Ride", ride, 0.05f);
            anim.EaseOutLerp("Steer", steer.x, 0.1f);
            anim.EaseOutLerp("Brake", brake, 0.05f);
            anim.EaseOutLerp("Idle", anim.idle, 0.3f);

            anim.model.SetBool("Bools/Stairs", stairs);

            // Caps on our handling mean that we need to use gVel for these things (the capped one, not true velocity)
            if (state.drift)
            {
                anim.Dust(gVel.speed, vel.dir);
            }
            else if (anim.model.GetFloat("Brake") >= 0.5f)
            {
                anim.Dust(brake * gVel.speed, vel.dir);
            }

            if (state.canDash > 0)
            {
                anim.Dashable(state.canDash * gVel.speed, anim.stride);
            }

            // Speed lines
            anim.SpeedLines(Mathf.Clamp01(handling.physics.NormByCap(gVel.speed, handling.physics.dash) * state.cappedDash), 1);

            // Orbit fixed point
            camOrbit.position = selfOrbit.position;
            // brakeTurn is set to 1 in PhysUpdate when a fakie rider turns forward again, and
            // fades here to drive the Turn blend.
            brakeTurn = WGame.Countdown(brakeTurn, 1);
        }
        else
        {
            anim.model.SetBool("Bools/Stairs", false);
            if (state.state != s_onWall)
            {
                // Off the ground, except on walls, wheel spin decays by 2% per step.
                anim.wheelspin *= 0.98f;
            }
            brakeTurn = 0f;
        }

        // Grind
        if (state.state == s_onRail)
        {
            anim.EaseOutLerp("Grind/Grind", 1f, 0.4f);
            // On rails the camera pivot sits above the rider along the rail's up axis.
            camOrbit.position = transform.position + state.currentRail.transform.up * handling.misc.grind.cameraOffset;
        }
        else
        {
            anim.effects.grindLightL.range = WGame.Countdown(anim.effects.grindLightL.range, 0.3f);
            anim.effects.grindLightR.range = WGame.Countdown(anim.effects.grindLightR.range, 0.3f);
            anim.Spark(1f, vel.dir, 15 - state.dash * 5);
        }

        // Wall
        if (state.state == s_onWall)
        {
            state.jumpLandTimer = 0f;

            // Side of the wall in animation space: the x part of the direction into the wall, so
            // its sign tells left from right.
            float side = anim.parent.InverseTransformVector(-state.slideHit.normal).normalized.x;
            anim.EaseOutLerp("Grind/Grind", 1f, 0.4f);
            anim.EaseOutLerp("Grind/Wallride/Wallride", 1f, 0.4f);
            anim.EaseOutLerp("Grind/Wallride/Side", side, 0.4f);

            // On walls the camera pivot is pushed out from the wall along its normal.
            camOrbit.position = transform.position + state.slideHit.normal * handling.misc.wallride.cameraOffset;
        }
        else
        {
            anim.EaseOutLerp("Grind/Wallride/Wallride", 0, 0.1f);
            anim.EaseOutLerp("Grind/Wallride/Side", 0, 0.05f);
        }

        if (state.state != s_onRail && state.state != s_onWall)
        {
            // Grind/Grind is shared by rails and walls, so it only fades out when in neither.
            anim.EaseOutLerp("Grind/Grind", 0, 0.4f);
        }

        // Air
        if (state.state == s_inAir)
        {
            anim.EaseOutLerp("Air/Jump", state.jumpLandTimer, 0.4f);
            anim.EaseOutLerp("Air/Trick", state.trickTimer, 0.4f);
            anim.EaseOutLerp("Steer", steer.x, 0.2f);
            anim.air = 1;

            float turn = 0;
            if (turnLand)
            {
                // A held air turn blends in fully at trickTimer 0 and is gone by 0.5.
                turn = 1 - Mathf.Clamp01(state.trickTimer * 2f);
            }
            anim.EaseOutLerp("Turn", turn, 0.2f);
        }
        else
        {
            anim.air = 0;
            anim.EaseOutLerp("Turn", brakeTurn, 0.2f);
        }

        // Falling / Landing
        float vertSpeed = gVel.raw.y / anim.jumpLandTransitionSpeed;
        // Vertical speed is scaled by the animation's transition speed, so values beyond ±1 mean a
        // faster rise or fall than that.
        anim.EaseOutLerp("Vel/Y", vertSpeed, 0.1f);
        anim.EaseOutLerp("Vel/XZ", gVel.speed / state.properties.speedCap, 0.3f);
        // Positive when moving opposite to facing, i.e. rolling backwards.
        anim.EaseOutLerp("Reverse", -Vector3.Dot(transform.forward, rFlat.dir), 0.1f);

        anim.model.SetFloat("Stride", anim.stride);
        anim.model.SetBool("Bools/Stride", anim.stride == -1f);
        anim.model.SetBool("Bools/Air", state.state == s_inAir);

        // Global
        anim.EaseOutLerpOverSeconds("Air/Air", anim.air, anim.airTransitionTime);
        state.jumpLandTimer = WGame.Countdown(state.jumpLandTimer, anim.jumpLandTime);

        // Actions
        float actionSpeed = 0.3f;
        float actionStart = 1f;
        // A held action (-1) keeps whatever action layer weight it already has.
        if (action != -1) { actionStart = Mathf.Clamp01(action); }
        anim.EaseOutLerp(anim.actionLayer, actionStart, actionSpeed);
        // Above 1 the action timer counts down its extra time at full weight; at 1 and below it
        // fades.
        if (action > 1)
        {
            action = WGame.Countdown(action, 1f);
        }
        else if (action > 0)
        {
            // While a trick is running, the action weight follows trickTimer so the layer ends
            // with the trick.
            if (state.trickTimer > -1)
            {
                action = state.trickTimer;
            }
            else
            {
                action = WGame.Countdown(action, anim.actionTransitionTime);
            }
        }
        else if (action != -1f)
        {
            // A timer at or below 0 that isn't the held -1 is snapped to 0.
            ActionCancel();
        }

        graffiti.anim.BlendUpdate();
    }

    private void AnimUpdate()
    {
        if (!system.state.pause)
        {
            BlendUpdate();

            bool onGround = false;
            if (state.state == s_onGround | state.state == s_onWall)
            { onGround = true; }

            // Wheelspin
            float dot = Vector3.Dot(rFlat.dir, tf.forward);
            // Wall counts as on ground for wheel spin; dot says whether the wheels roll forwards
            // or backwards.
            anim.WheelUpdate(onGround, gVel.speed, dot);
            anim.Update();
        }
    }

    // ---------- PHYSICS ----------

    private void PhysUpdate()
    {
        // Flat velocity vector
        vel.Update(rigidBody.velocity);
        // flat and rFlat derive from gVel as stored at the end of the previous step, not from this
        // step's rigidbody velocity.
        rFlat.Update(WGame.Flatten(gVel.raw, transform));
        flat.Update(WGame.Flatten(gVel.raw));

        // Ride
        rRide = targetDir.magnitude;
        // Stick magnitude plus recent dash, clamped to 1; used to scale nearly every ground force.
        ride = Mathf.Clamp01(rRide + dashAction);

        // Handling stuffses
        float fric = 1f;
        // Per-step multipliers (friction, gravity) and dash decay per second, chosen by state
        // below and applied near the end.
        float grav = 1f;
        float decay = 0f;

        // On the ground steer is the stick in animation space; elsewhere it is the travel
        // direction, so steering animation follows motion in the air.
        if (state.state == s_onGround)
        {
            steer = anim.parent.InverseTransformVector(targetDir);
        }
        else
        {
            steer = anim.parent.InverseTransformVector(rFlat.dir);
        }

        // Brake
        if (state.state == s_inAir) { brake = 0f; }
        else { brake = WGame.BoolFork(state.fakie, Mathf.Clamp01(-steer.z), Mathf.Clamp01(steer.z)); }

        // Can step
        canStep = state.state == s_onGround && !grabbed && ride > 0.25f && state.jumpLandTimer < 0.75f && action == 0;
        // Dashing also needs at least 30% of the ground speed cap.
        canDash = canStep && gVel.speed >= handling.physics.SpeedCap(handling.physics.ground) * 0.3f;

        // Stairs - Physics is two-fold here, because a slope can look pretty similar to a stair
        bool wasOnStairs = stairs;
        // Stairs are only re-evaluated while a ground hit exists, and only count when grounded on
        // a "Stairs" collider.
        if (state.ground.collider != null)
        {
            Stairs(state.state == s_onGround && state.ground.collider.tag == "Stairs");
        }
        if (state.state == s_onGround)
        {
            if (stairs)
            {
                grav = 0f;
            }
            else
            {
                // Leaving stairs while falling faster than 1 unit per second re-runs Land, which
                // snaps the rider to the floor.
                if (wasOnStairs && gVel.raw.y < -1) // Allow Floor->Stairs
                {
                    Land(false);
                }
            }

            // State physics
            ApplyPhysics(
                RiderPhysics.Lerp(
                    handling.physics.ground,
                    handling.physics.dash,
                    state.dash
                )
            );

            // Apply dash decay in snap-to-ground
            bool decayDash = true;
            // Going down stairs fast (above a quarter of the dash speed cap) keeps dash from
            // decaying.
            if (stairs)
            {
                float downSpeed = Vector3.Dot(flat.raw, WGame.Flatten(state.ground.normal));
                float keepDashSpeed = handling.physics.SpeedCap(handling.physics.dash) * 0.25f;
                if (downSpeed > keepDashSpeed)
                {
                    decayDash = false;
                }
            }
            if (decayDash)
            {
                decay = handling.misc.dash.ground.decay;
            }


            // Vert normal interaction
            float stickPoint = 0.75f;

            // Vert keeps the rider stuck with a much looser normal tolerance (0.25), removes dash
            // decay and holds jumpLandTimer at 1.
            if (vert)
            {
                stickPoint = 0.25f;
                decay = 0;

                // The push along velocity grows with how vertical the motion is: zero on flat
                // travel, full when moving straight up or down the vert.
                float vertDot = Mathf.Abs(vel.dir.y);
                state.jumpLandTimer = 1f;
                ApplyForce(vel.dir * vertDot);
            }

            // Ground position
            GroundLerp(handling.misc.ground.groundStickDistance, stickPoint, handling.misc.ground.groundStickDelta, !stairs);

            // Update for force vs kinematic
            oneFrameAgo = tf.position;
        }
        else if (tf.parent != null)
        {
            // Leaving the ground while parented to a moving body releases the parent; unless
            // damaged, half of the last step's carried movement is added as velocity.
            Deparent();
            if (state.state < s_Damage)
            {
                // oneFrameAgo is written every grounded step, so this difference is the movement
                // over one physics step.
                ApplyForce((tf.position - oneFrameAgo) / Time.fixedDeltaTime * 0.5f);
            }
        }

        // Grind
        if (state.state == s_onRail)
        {
            grav = 0;
            decay = handling.misc.dash.grind.decay;
        }

        // Wall
        if (state.state == s_onWall)
        {
            RaycastHit hit;
            // A ray from vault height into the wall, no longer than the wallride trigger radius;
            // if it misses, the wall has ended and the rider drops to air.
            if (!Physics.Raycast(
                transform.position + Vector3.up * handling.misc.wallride.vaultHeight,
                -state.slideHit.normal,
                out hit,
                handling.misc.wallride.trigger.radius
                )
            )
            {
                ChangeState(s_inAir);
            }

            // While wallrideTimer runs, gravity is off and dash builds with speed; once it reaches
            // 0 gravity returns.
            if (state.wallrideTimer != 0)
            {
                grav = 0;
                // Sideways movement
                anim.Dust(3, vel.dir);

                float speed = handling.physics.NormByCap(gVel.speed, handling.physics.wallride);
                DashGain(Mathf.Clamp01(speed) * handling.misc.dash.wallride.gain);

                state.wallrideTimer = WGame.Countdown(state.wallrideTimer, handling.misc.wallride.time);
            }

            // Reaching a floor within the ground check while on the wall lands the rider.
            decay = handling.misc.dash.wallride.decay;
            // Offramp
            if (GroundCheck(2f, 0.75f))
            {
                Land(false);
            }
        }
        else { state.wallrideTimer = 0f; }

        // Air
        if (state.state == s_inAir)
        {
            // trickTimer marks the trick stage: -1 none, above 1.01 a grab in progress, exactly
            // 1.01 a held grab, below that a flip or special fading out.
            bool trickDone = true;
            // Gravity
            if (vinput.jump.isDown) { ApplyPhysics(handling.physics.jump); }
            else { ApplyPhysics(handling.physics.air); }

            // Tricks
            if (state.trickTimer >= 1.01f)
            {
                if (vinput.dash.isDown)
                {
                    // Holding dash at exactly 1.01 freezes the grab timer, and dash keeps
                    // building.
                    if (state.trickTimer == 1.01f)
                    { trickDone = false; }
                    DashGain(handling.misc.dash.air.gain);
                }
                if (vinput.turn.isDown)
                {
                    Trick(Vector3.zero);
                }
            }
            else
            {
                decay = handling.misc.dash.air.decay;
            }

            // Bail
            if (state.trickTimer <= -1f)
            {
                trickDone = false;
            }
            // Done - Start countdown
            if (trickDone)
            {
                // Flips and specials fade at trickTime times the trick's length; grabs fade at
                // trickTime but are clamped so they stop at 1.01.
                float trickDecay = handling.misc.air.trickTime;
                if (state.trickTimer < 1.01f)
                {
                    trickDecay *= trickControl.length;
                }
                // E.g. a grab started with length 0.5 begins at 1.51, counts down, and is held at
                // 1.01 rather than falling into the flip range.
                float countDown = WGame.Countdown(state.trickTimer, trickDecay);
                if (state.trickTimer > 1.01f)
                {
                    countDown = Mathf.Clamp(countDown, 1.01f, state.trickTimer);
                }
                state.trickTimer = countDown;
            }

            // In vert air, decay is off, the camera pitch is eased up while below 0, and velocity
            // is set to its part in the ramp plane so the rider flies straight up and down the
            // ramp.
            if (vertAir)
            {
                decay = 0;
                if (cam.orbit.degrees.x < 0)
                {
                    cam.orbit.degrees += Vector3.right * Mathf.Clamp01(vel.dir.y);
                }

                Vector3 p = WGame.Flatten(state.ground.normal);
                p = Vector3.ProjectOnPlane(vel.raw, p);
                ApplyForce(p, true);
            }
            if (!GrindCheck())
            {
                // The ground check reach shrinks with jumpLandTimer, so right after a jump (timer
                // 1) it is zero and the rider can't land on the floor it left.
                float checkDistance = handling.misc.air.groundCheckDistance * (1f - state.jumpLandTimer);
                if (GroundCheck(checkDistance, 0.75f, vertAir))
                {
                    Land(false);
                }
            }
        }
        else
        {
            state.trickTimer = -1f;
        }

        // Global camOrbit
        if (state.state == s_inAir | state.state == s_Damage)
        {
            // Only plain air and damaged air (exactly 10000) move the camera pivot down toward the
            // ground below.
            RaycastHit hit;
            float camVertThreshold = handling.misc.air.cameraOffset;
            // Defaults to halfway down the offset; with ground in range the pivot aims halfway to
            // the ground hit. It moves 20% of the way each step.
            Vector3 point = selfOrbit.position + Vector3.down * (camVertThreshold * 0.5f);
            if (Physics.Raycast(selfOrbit.position, Vector3.down, out hit, camVertThreshold, handling.misc.landableLayers))
            {
                point = Vector3.Lerp(selfOrbit.position, hit.point, 0.5f);
            }
            camOrbit.position = Vector3.Lerp(camOrbit.position, point, 0.2f);
        }

        // Global modifiers
        fric *= state.properties.friction;
        grav *= state.properties.gravity;

        // Handling
        Vector3 newForce = Vector3.zero;
        float dot = Vector3.Dot(gVel.dir, targetDir);
        // Vaulting gets air gravity and no steering force.
        if (state.state == s_Vault)
        {
            grav = handling.physics.Gravity(handling.physics.air);
        }
        else if (state.state >= s_Damage) // Staying in s_Vault does us in. Do it in an airTrick instead.
        {
            int damageState = state.state - s_Damage;
            switch (damageState)
            {
                case s_inAir:
                    grav = handling.physics.Gravity(handling.physics.air);
                    // A damaged airborne rider crash-lands once jumpLandTimer is 0 and a
                    // world-down ground check finds a floor.
                    if (state.jumpLandTimer == 0f && GroundCheck(1, 0.25f, true, false))
                    { CrashLand(); }
                    break;
                case s_onGround:
                    // Damaged on the ground: a tight tolerance (0.1) and double stick delta hold
                    // the rider to the surface, with gravity off.
                    GroundLerp(handling.misc.ground.groundStickDistance, tolerance: 0.1f, delta: handling.misc.ground.groundStickDelta * 2);
                    grav = 0;
                    break;
            }
        }
        else
        {
            // Maps the direction dot from [-1,1] to [0,1]: stick along travel gives 0 (speed),
            // stick fully against it gives 1 (decel).
            dot = (-dot + 1) * 0.5f;
            float accel = Mathf.Lerp(state.properties.speed, state.properties.decel, dot);
            newForce = targetDir * accel;
        }

        // Time Counters
        state.canDash = WGame.Countdown(state.canDash, 1f);
        // The dash window and grind timer count down every physics step.
        grindTimer = WGame.Countdown(grindTimer, 0.2f);
        // Shrinks the grind trigger after leaving a rail: the radius is 0 at grindTimer 1 and
        // grows back as the timer falls, so the same rail isn't caught again at once.
        handling.misc.grind.trigger.radius = grindRadius - (grindRadius * grindTimer);
        if (state.state == s_onRail)
        {
            // Control
            newForce = vel.raw * -Mathf.Clamp01(Vector3.Dot(rFlat.dir, -targetDir));
            newForce *= handling.physics.Control(handling.physics.grind);
        }
        else if (state.state == s_onWall)
        {
            if (state.wallrideTimer > 0)
            {
                // Flat movement only
                newForce = Vector3.up * -Mathf.Clamp01(Vector3.Dot(rFlat.dir, -targetDir));
                newForce *= handling.physics.Control(handling.physics.wallride);
                if (vel.raw.y < 0)
                {
                    // Falling is cancelled in proportion to how little stick input there is, so
                    // letting go holds height and pushing lets the rider sink.
                    newForce += Vector3.up * -vel.raw.y * Mathf.Clamp01(1 - ride);
                }
            }
            else
            {
                newForce = Vector3.zero;
            }
        }
        else if (state.state == s_inAir)
        {
            // In the air, steering blends velocity toward the stick direction in proportion to how
            // closely they already agree.
            float currentAnglePower = Vector3.Dot(rFlat.dir, targetDir);
            // 0 = Against, 1 = With
            float directionality = (currentAnglePower + 1f) * 0.5f;

            // Directionality
            Vector3 newSpeed = targetDir * Mathf.Clamp01((1f - state.speed / state.properties.speedCap) - 0.5f);
            newForce += (-rFlat.raw * directionality + targetDir * rFlat.speed) * directionality * (rRide * state.properties.control);
            newForce += newSpeed;
        }
        else if (state.state == s_onGround)
        {
            if (stairs)
            {
                if (state.drift)
                {
                    Drift(false);
                }
                // On stairs the flattened stair normal points down the steps; angle and toStair
                // measure travel and stick along it.
                Vector3 normFlat = WGame.Flatten(state.ground.normal).normalized;
                float angle = Vector3.Dot(flat.dir, normFlat);
                float toStair = Vector3.Dot(targetDir, normFlat);
                float staircaseFactor = Mathf.Clamp01(angle);
                float playerFactor = Mathf.Clamp01(toStair);

                float minSlowdown = handling.misc.ground.upstairsSpeedFactor;
                float lerpFactor = playerFactor;

                // Going up or across gives upstairsSpeedFactor; going down with the stick pointing
                // down the steps keeps more force.
                newForce *= Mathf.Lerp(minSlowdown, lerpFactor, staircaseFactor);

                // Assisted snap - Ignored in Dash state to make it feel more real.
                float stairSpeedFactor = 1 - handling.physics.NormByCap(flat.speed, handling.physics.dash);
                // The assisted pull down the steps fades to nothing as flat speed reaches the dash
                // cap.
                newForce += normFlat * staircaseFactor * stairSpeedFactor;
            }
            else
            {
                // Force that opposes current velocity is cut back at high speed: with speed
                // fraction s and opposition o (both clamped to 1), the force scales by 1 - (s·o)².
                float spdFac = Mathf.Clamp01(gVel.speed / state.properties.speedCap);
                spdFac *= Mathf.Clamp01(-Vector3.Dot(newForce, gVel.raw));
                spdFac = 1 - Mathf.Pow(spdFac, 2);

                // 0 = Against, 1 = With
                float directionality = 1 - Mathf.Clamp01(Vector3.Dot(gVel.dir, newForce));

                // Slopes
                float slopeFactor = Mathf.Abs(tf.forward.y) / 0.5f;
                // Gravity scales with how steeply the rider faces: zero on flat ground, 1 at 30°
                // pitch (forward.y 0.5), and up to 2 facing straight up or down.
                grav *= slopeFactor;

                // Movement
                float dirControl = state.properties.control * directionality * ride;
                // With dash, part of the current heading is added so momentum is kept while
                // steering.
                Vector3 curRide = gVel.dir * directionality * Mathf.Clamp01(state.dash);
                // Blends from keeping the current heading at the input's strength (no control) to
                // the input direction plus momentum (full control).
                newForce = Vector3.Lerp(gVel.dir * newForce.magnitude, newForce + curRide, dirControl);

                // Extra Ride
                Vector3 forwardRide = gVel.dir * handling.physics.Speed(handling.physics.dash) * ride;
                // When the stick is released during dash, forward push along the current heading
                // continues, scaled by dash and by the missing stick input (1 - rRide).
                newForce += forwardRide * Mathf.Clamp01(state.dash) * (1 - rRide);

                if (state.fakie)
                {
                    if (state.drift)
                    {
                        Drift(false);
                    }
                    // Mathf.Lerp clamps t, so riding fakie with the stick sideways or backward
                    // gives reverseFactor, and the stick fully along facing gives its reciprocal.
                    newForce *= Mathf.Lerp(handling.misc.ground.reverseFactor, 1f / handling.misc.ground.reverseFactor, Vector3.Dot(transform.forward, targetDir));
                }
                else
                {
                    // Drift
                    float driftControl = handling.misc.ground.driftControl / handling.physics.Decel(handling.physics.dash) / handling.physics.Control(handling.physics.dash);
                    // Current speed normalised to the dash cap, compared against trickThreshold to
                    // start and end drifts.
                    float capped = handling.physics.NormByCap(state.speed, handling.physics.dash);

                    // Ground Inertial Drift
                    if (state.drift)
                    {
                        // Driftiness - Swap right-motion toward target direction - And add complementary drift axis to everything else.
                        Vector3 driftRight = transform.right * Vector3.Dot(targetDir, transform.right);
                        // Drift swaps the force's sideways part for one steered toward the stick,
                        // adding a drift axis that scales with capped dash.
                        Vector3 ourRight = transform.right * Vector3.Dot(newForce, transform.right);
                        Vector3 driftAxis = Vector3.Lerp(transform.forward, driftRight, driftControl);
                        newForce += driftAxis * driftControl * state.cappedDash - ourRight;

                        // A drift ends when the stick is pushed mostly forward (z >= 0.8), speed
                        // drops under the trick threshold, or dash runs out.
                        if (steer.z >= 0.8f | capped < handling.misc.dash.trickThreshold | state.dash <= 0f)
                        {
                            Drift(false);
                        }
                    }
                    else
                    {
                        // Braking hard (above 0.55) while fast and holding dash starts a drift
                        // instead of slowing.
                        if (brake > 0.55f && capped > handling.misc.dash.trickThreshold && state.dash > 0)
                        {
                            if (!state.drift)
                            {
                                Drift(true);
                            }
                        }
                        else
                        {
                            // Otherwise braking adds a pull against the heading of 0.75 times
                            // brake.
                            newForce += -(gVel.dir * brake * 0.75f);
                        }
                    }
                }

                // Full
                newForce = newForce * spdFac * ride;
            }
        }
        else
        {
            if (state.drift) { Drift(false); }
        }

        // General friction handling
        Vector3 vertGrav = Vector3.down * grav;
        // While falling, gravity weakens as fall speed nears the speed cap, reaching 0 at the cap.
        if (vel.raw.y < 0)
        {
            // Beyond the cap the factor turns negative, so gravity then pushes upward.
            vertGrav *= 1 - -vel.raw.y / state.properties.speedCap;
        }

        if (state.state == s_onRail)
        {
            fric *= state.currentRail.friction;
        }

        if (state.state == s_onGround)
        {
            // BoolFork picks between rollFriction and 0 by vert, as the next comment describes.
            float fricFactor = WGame.BoolFork(vert, handling.misc.ground.rollFriction, 0);
            // With no stick input friction is rollFriction on flat ground and 0 on vert, so the rider
            // coasts on vert.
            fric = Mathf.Lerp(fricFactor, fric, ride);
        }

        // Grabbed logic
        if (grabbed)
        {
            // Grabbed riders keep only grabbedSpeedFactor of their steering force; gravity and
            // friction are added after this and are not reduced.
            newForce *= handling.misc.ground.grabbedSpeedFactor;
        }

        // Global friction
        newForce += vertGrav;
        // Friction acts as linear drag: a fraction fric of the current velocity is removed each
        // step.
        newForce -= vel.raw * fric;

        // Final force & velocity
        ApplyForce(newForce);

        // Dash speed
        DashDecay(decay);

        // Calculate our real game speed / refresh cycle
        gVel.Update(vel.raw - vertGrav);
        // gVel removes this step's gravity, so the speed shown and used for caps doesn't include
        // the gravity pull just added.
        state.speed = gVel.speed;
        system.Speed(state.speed);
        system.Dash(state.cappedDash, handling.physics.NormByCap(state.speed, handling.physics.dash), handling.misc.dash.trickThreshold);

        // Orientation
        Vector3 frwd = tf.forward;
        Vector3 upwd = tf.up;
        // Turn smoothing: 0.45 × (0.05 + 0.95 × speed fraction), e.g. 0.0225 at rest up to 0.45 at
        // the speed cap.
        float transitionSpeed = 0.45f * (0.05f + Mathf.Clamp01(rFlat.speed / state.properties.speedCap) * 0.95f);
        if (state.state == s_onRail)
        {
            // On rails the turn speeds up toward 1 while jumpLandTimer is high, so a new grind
            // snaps into the rail's direction.
            transitionSpeed += (1 - transitionSpeed) * state.jumpLandTimer;
            GrindUpdate();
        }
        else if (state.state == s_onGround)
        {
            if (stairs)
            {
                frwd = flat.dir;
                upwd = Vector3.up;
            }
            else
            {
                // At low speed the rider stays upright and flat; toward slopeTransitionSpeed it
                // aligns fully with the slope and ground normal.
                float transition = Mathf.Clamp01(gVel.speed / handling.misc.ground.slopeTransitionSpeed);
                frwd = Vector3.Lerp(flat.dir, gVel.dir, transition);
                upwd = Vector3.Lerp(Vector3.up, state.ground.normal, transition);
            }
        }
        else
        {
            if (vertAir)
            {
                // In vert air the rider faces along its own flat travel with the ramp's flattened
                // normal as up, staying side-on to the ramp.
                frwd = rFlat.dir;
                upwd = WGame.Flatten(state.ground.normal);
            }
            else
            {
                frwd = flat.dir;
                upwd = Vector3.up;
            }
            if (state.state == s_onWall)
            {
                upwd = Vector3.up;
            }
        }

        Vector3 velDir = frwd;
        if (state.state == s_onRail)
        {
            velDir = vel.dir;
        }

        // On rails the reverse test uses actual velocity; elsewhere it uses the desired forward.
        dot = Vector3.Dot(velDir, tf.forward);
        float lim = 0;

        // Maximum angle
        if (state.state == s_onGround)
        {
            // On the ground the rider only switches stance once travel is more than about 134°
            // from facing (dot below -0.7); elsewhere anything past 90° flips.
            lim = -0.7f;
        }
        bool rev = false;
        if (dot < lim)
        {
            // On stairs the flip to fakie only happens while descending.
            if (stairs)
            {
                if (gVel.raw.y < 0)
                {
                    rev = true;
                }
            }
            else
            {
                rev = true;
            }
        }
        else if (state.fakie && state.state == s_onGround)
        {
            // A fakie rider who turns forward again gets brakeTurn 1, which BlendUpdate plays as
            // the Turn blend.
            brakeTurn = 1f;
        }

        if (rev)
        {
            frwd = -frwd;
        }
        state.fakie = rev;

        // Damaged on a rail the rotation snaps straight to targetRot; on a healthy rail targetRot
        // comes from GrindUpdate instead.
        if (state.state == s_Damage + s_onRail)
        {
            transitionSpeed = 1f;
        }
        else if (state.state != s_onRail)
        {
            targetRot = Quaternion.LookRotation(frwd, upwd);
        }
        // Rotation eases toward targetRot at the transition speed each step.
        tf.rotation = Quaternion.Lerp(tf.rotation, targetRot, transitionSpeed);
        dashAction = WGame.Countdown(dashAction, 0.6f);
    }

    // - Physics sub-calling functions

    //State
    private void ApplyPhysics(RiderPhysics properties)
    {
        state.properties = properties * handling.physics.global;
    }

    /// <summary>
    /// Looks for ground along the rider's down (or world down when absolute), stores the hit in
    /// state.ground, and parents to a trigger's rigidbody where there is one.
    /// </summary>
    private bool GroundCheck(
        float padding = 2f,
        float tolerance = 0.75f,
        bool absolute = false,
        bool grind = true
    )
    {
        bool found = false;
        Vector3 pos = handling.body.transform.position;
        Vector3 raydir = -tf.up;
        if (absolute)
        {
            raydir = Vector3.down;
        }
        // Reach starts at half body height and extends toward the body's local height offset as
        // velocity points along the ray, then padding is added.
        float dist = handling.body.height * 0.5f;
        dist += (handling.body.transform.localPosition.y - dist) * Mathf.Clamp01(Vector3.Dot(raydir, vel.dir));
        dist += padding;
        Debug.DrawRay(pos, raydir * dist, Color.yellow);
        RaycastHit hit;
        if (Physics.Raycast(
            pos,
            raydir,
            out hit,
            dist,
            handling.misc.landableLayers,
            QueryTriggerInteraction.Ignore
            ))
        {
            // Rails never count as ground; GrindCheck handles them.
            if (hit.collider.gameObject.tag != "Grindable")
            {
                // A hit closer than the stored ground distance is accepted at once, which keeps
                // existing ground as the rider settles onto it.
                if (hit.distance < state.ground.distance)
                {
                    found = true;
                    state.ground = hit;
                }
                else
                {
                    // Farther hits need their normal to face back along the ray by at least
                    // tolerance, e.g. 0.75 means within about 41° of the ray.
                    float facing = Vector3.Dot(-raydir, hit.normal);
                    if (facing >= tolerance)
                    {
                        found = true;
                        state.ground = hit;
                    }
                }
            }
        }

        // Collider exceptions
        if (found && hit.collider.isTrigger)
        {
            //parent
            Rigidbody rb = state.ground.collider.attachedRigidbody;
            if (rb != null)
            {
                // Only bodies at unit scale are parented to, and only once; Deparent resets scale
                // to one for the same reason.
                if (rb.transform.localScale == Vector3.one &&
                    tf.parent != rb.transform)
                {
                    tf.SetParent(rb.transform, true);
                }
            }
        }
        return found;
    }

    private void GroundLerp(float padding = 1f, float tolerance = 0.5f, float delta = 1f, bool rollDown = false)
    {
        // On ground: ease position toward the hit point, cancel velocity into the surface, and
        // release a parent if the ground is solid.
        if (GroundCheck(padding, tolerance))
        {
            Vector3 pos = Vector3.Lerp(tf.position, state.ground.point, delta);
            // Removes exactly the velocity component along the ground normal, so the rider neither
            // bounces off nor sinks.
            Vector3 snapForce = state.ground.normal * -Vector3.Dot(state.ground.normal, vel.raw);
            if (rollDown)
            {
                Vector3 norm = WGame.Flatten(state.ground.normal);
                // Roll-down pulls downhill: flat ground gives no pull (the flattened normal is
                // zero); on a 45° slope (normal.y ≈ 0.71) the pull is mostly horizontal and
                // downhill.
                snapForce += Vector3.Lerp(Vector3.down, norm, Mathf.Clamp01(state.ground.normal.y)) * state.properties.gravity;
            }
            ApplyForce(snapForce);
            tf.position = pos;
            if (tf.parent != null)
            {
                if (!state.ground.collider.isTrigger)
                {
                    Deparent();
                }
            }
        }
        else
        {
            // No ground: release any parent, reset the normal, and fall to air, keeping the damage
            // modifier if damaged.
            Deparent();
            state.ground.normal = Vector3.up;
            int modifier = 0;
            if (state.state >= s_Damage)
            {
                modifier = s_Damage;
            }
            ChangeState(s_inAir, modifier);
        }
    }

    private bool GrindCheck(float padding = 0f)
    {
        bool found = false;
        SphereCollider grind = handling.misc.grind.trigger;
        // Uses grindRadius minus grindTimer directly, so after a grind jump the sphere starts one
        // unit smaller and grows back within the countdown.
        float sphereRadius = grindRadius - grindTimer;
        sphereRadius += padding;
        // The sphere starts one radius up the trigger's up axis and is cast one radius along the
        // direction of travel.
        Vector3 offsetOrigin = grind.transform.position + grind.transform.up * sphereRadius;
        Vector3 castDir = vel.dir;
        Debug.DrawLine(offsetOrigin, offsetOrigin + castDir * sphereRadius, Color.cyan);
        Debug.DrawLine(offsetOrigin + -grind.transform.right * sphereRadius, offsetOrigin + grind.transform.right * sphereRadius, Color.cyan);
        RaycastHit hit;
        if (Physics.SphereCast(
            offsetOrigin,
            sphereRadius,
            castDir,
            out hit,
            sphereRadius,
            LayerMask.NameToLayer("Everything"),
            QueryTriggerInteraction.Ignore
            ))
        {
            // Only "Grindable" tagged colliders start a grind; Grind then requires a waypoint
            // component.
            if (hit.collider.gameObject.tag == "Grindable")
            {
                Grind(hit.collider);
                found = true;
            }
        }
        return found;
    }

    // Normal contact
    void OnCollisionEnter(Collision other)
    {
        // Contacts on the hurtbox collider are ignored; props push the rider, and everything else
        // goes through geometry checks.
        if (other.contacts[0].thisCollider != anim.hitbox) // Some pretty weird weighted floor floaty thing with no collider.
        {
            if (other.gameObject.tag == "Prop")
            {
                PropCol(other);
            }
            else
            {
                GeomCol(other);
            }
        }
    }

    private void GeomCol(Collision other)
    {
        RaycastHit hit;
        // A ray from the contacting collider's centre to just past the contact point tells a side
        // wall (ray hits) from a floor the body rests on (ray misses).
        Vector3 cOrigin = other.contacts[0].thisCollider.transform.position;
        Vector3 cDir = other.contacts[0].point - cOrigin;
        bool geomContact = Physics.Raycast(
           cOrigin,
           cDir,
           out hit,
           cDir.magnitude + 0.1f
       );


        float minSpeed = handling.misc.wallride.minSpeed;
        SphereCollider wallTrigger = handling.misc.wallride.trigger;
        Debug.DrawRay(wallTrigger.transform.position, vel.dir * wallTrigger.radius, Color.magenta);

        if (geomContact)
        {
            // Wall reactions need a healthy rider above wallride minimum speed.
            if (state.state < s_Damage && gVel.speed > minSpeed)
            {
                // Crash / Walljump / Offramp
                if (state.state == s_onRail | state.state == s_onWall)
                {
                    // On rails and walls, any non-rail geometry goes to the vault, crash or land
                    // check using full speed and a minimum of 0.
                    if (hit.collider.tag != "Grindable")
                    {
                        VaultCheck(hit, vel.speed, 0f);
                    }
                }
                else
                {
                    // Shoulder contact only (Vert can't happen here)
                    float annoyingAngle = Mathf.Abs(hit.normal.y) * 90f;
                    // |normal.y| × 90 stands in for the wall's tilt in degrees, e.g. normal.y 0.1
                    // gives 9; only near-vertical walls within tolerance.y pass, and a rail in
                    // reach takes priority.
                    if (annoyingAngle <= handling.misc.wallride.tolerance.y && !GrindCheck())
                    {
                        // Speed is passed as flat speed minus the wallride minimum, checked
                        // against the vault minimum speed.
                        VaultCheck(hit, rFlat.speed - minSpeed, -1);
                    }
                }
            }
        }
        // Geometric contact with floor
        else
        {
            // Floor contacts land the rider when the contact normal is within about 41° of the
            // rider's up (dot >= 0.75).
            float dot = Vector3.Dot(other.contacts[0].normal, tf.up);
            if (dot >= 0.75f)
            {
                state.ground.point = other.contacts[0].point;
                state.ground.normal = other.contacts[0].normal;
                Land(false);
            }
        }
    }

    void OnCollisionStay(Collision other)
    {
        if (other.gameObject.tag == "Prop")
        {
            PropCol(other);
        }
    }

    private void PropCol(Collision contact)
    {
        // The collision impulse is added straight to velocity through ApplyForce, not divided by
        // mass.
        ApplyForce(contact.impulse);
    }

    private void VaultCheck(RaycastHit contact, float speed, float minSpeed = -1f)
    {
        // Vert surfaces never vault, crash or start a wallride from side contact.
        if (!(vert | vertAir))
        {
            DoVaultCheck(contact, speed, minSpeed);
        }
    }

    private void DoVaultCheck(RaycastHit contact, float speed, float minSpeed = -1f)
    {
        RiderMiscWallride misc = handling.misc.wallride;
        float vaultLimit = misc.vaultCone / 90;
        if (minSpeed < 0)
        {
            minSpeed = misc.vaultMinSpeed;
        }

        // Transform normal to our local space to check direction
        Vector3 relativeNormal = tf.InverseTransformVector(contact.normal);
        // Sign tells which side of the rider the wall is on; its size is how oblique the hit is (0
        // head-on).
        float normalSide = relativeNormal.x;

        // outcome: 1 crash, 2 try wallride, -1 already landed or vaulted, 0 nothing.
        int outcome = 0;
        // Below half the minimum speed nothing happens.
        if (speed > minSpeed * 0.5f)
        {
            // The probe height grows with speed up to vaultHeight at the minimum speed.
            float h = misc.vaultHeight * Mathf.Clamp01(speed / minSpeed); // Higher speed = Wallride higher up the wall
            Vector3 start = misc.trigger.transform.up * h;
            Vector3 origin = misc.trigger.transform.position;
            Vector3 relative = contact.point - origin;
            Debug.DrawRay(origin + start, rFlat.raw, Color.green);
            // The probe from that height into the wall, reaching as far as flat speed, decides: a
            // hit means the wall is too tall to clear; a miss means the top is below the probe.
            if (Physics.Raycast(origin + start, -contact.normal, rFlat.speed))
            {
                // Airborne riders hitting a tall wall try a wallride; others may crash or land.
                if (state.state != s_inAir)
                {
                    if (speed >= minSpeed)
                    {
                        // Ram values
                        float crossCast = misc.crashCone / 90f;
                        // Sideways-ness of the normal divided by how directly the rider moves into
                        // the contact; the 0.01 keeps the divisor above 0. E.g. x 0.1 with dot 0.9
                        // gives about 0.11.
                        float impact = Mathf.Abs(relativeNormal.x) / Mathf.Clamp01(Vector3.Dot(vel.dir, relative.normalized) + 0.01f);
                        // Small values mean a head-on hit: with crashCone 30 the limit is 0.33, so
                        // 0.11 crashes.
                        if (impact < crossCast)
                        {
                            outcome = 1;
                        }
                        else if (state.state != s_onGround)
                        {
                            // Off the ground, a glancing hit on an upward-facing or mostly-below
                            // surface lands on it instead.
                            if (Vector3.Dot(contact.normal, Vector3.up) > 0.9f || (Mathf.Abs(relativeNormal.x) < 0.25f && relativeNormal.y > 0.25f))
                            {
                                outcome = -1;
                                state.ground = contact;
                                Land(false);
                            }
                        }
                    }
                }
                else
                {
                    outcome = 2;
                }
            }
            else if (Mathf.Abs(relativeNormal.x) < vaultLimit)
            {
                // A wall short enough to clear, hit within vaultCone of head-on, is vaulted.
                outcome = -1;
                Vault(contact);
            }
        }

        // Final tally
        if (outcome == 1)
        {
            bool knock = false;
            // Travel almost straight up or down (|y| > 0.95) turns the crash into a knockdown.
            if (Mathf.Abs(vel.dir.y) > 0.95f)
            {
                knock = true;
            }
            Crash(vel.raw, contact.normal, knock);
        }
        else if (outcome == 2)
        {
            WallrideCheck(contact);
        }
    }

    private void WallrideCheck(RaycastHit contact)
    {
        Vector3 relativeNormal = tf.InverseTransformVector(contact.normal);

        // Geometry presence -interesting- so now wallride.
        if (state.state != s_onGround)
        {
            // Cross check on wall orientation with movement orientation
            Vector3 wallDir = Vector3.Lerp(
                rFlat.dir,
                targetDir.normalized,
                0.5f
            );
            // Side of the wall (x in rider space) times how much the blended move direction runs
            // into the wall; only values below tolerance.x / 90 qualify.
            float currentNormalPower = relativeNormal.x * -Vector3.Dot(wallDir, contact.normal); // -1 = Full perpendicular to our movement (Good), 1 = Parallel to our movement (Bad)
            // Also needs the rider not falling faster than tolerance.y and moving faster than the
            // wallride minimum.
            if (currentNormalPower * 90 < handling.misc.wallride.tolerance.x
                && gVel.raw.y > -handling.misc.wallride.tolerance.y
                && rFlat.speed > handling.misc.wallride.minSpeed)
            {
                Wallride(contact.point, contact.normal);
            }
        }
    }

    private void Crash(Vector3 vel, Vector3 normal, bool knockdown = false)
    {
        // Head collider off during the crash; Land turns it back on.
        Hitbox(false, true, false);

        // Force crash state
        Vector3 refVel = Vector3.Reflect(vel, normal);
        // Bounces at 75% of the reflected speed, adds upward lift of half that magnitude, and a
        // small random sideways kick; the result replaces velocity.
        refVel *= 0.75f;
        refVel += tf.up * refVel.magnitude * 0.5f;
        refVel += tf.right * Random.Range(-0.2f, 0.2f);

        ApplyForce(refVel, true);
        state.trickTimer = 0;
        // Time -1 leaves action at 0 while firing the Grind/Done trigger; the crash action right
        // after sets its own time.
        Action("Grind/Done", -1f);
        if (knockdown)
        {
            state.jumpLandTimer = 0.25f;
            // Knockdown goes to damaged air (10000) and invulnerability until CrashLand's
            // recovery.
            ChangeState(-1, s_Damage);
            Action("Crash/Knockdown", 1f);
            anim.Emote("Damage", -2f, true);
            state.invulnerable = true;
        }
        else
        {
            // A plain crash only changes state number to air without animator state triggers.
            ChangeState(-1, s_inAir);
            Action("Crash/Crash", 1f);
            anim.Emote("Damage", 0f, true);
        }

        // Play effects
        sound.Stop(sound.sources.footL);
        sound.Stop(sound.sources.footR);
        sound.Play(
            sound.s_bonk,
            sound.sources.body
        );

        // Ground force
        state.ground.normal = Vector3.up;
    }

    private void CrashLand()
    {
        // Velocity is cleared before the rider is placed on the ground point.
        ApplyForce(Vector3.zero, true);
        state.trickTimer = handling.misc.air.bailThreshold.y;
        // Takes gainFactor times the current dash away, clamped at 0.
        DashIncrement(-state.dash);
        Action("Crash/Land", 1.3f);
        anim.Emote("Damage", 1.3f, true);

        // The coroutine runs up to its first wait immediately, while the state is still damaged,
        // so its check passes.
        system.StartCoroutine(CrashLand(1.3f));

        // Damaged on ground (10100) until recovery; the combo ends without scoring or healing.
        ChangeState(s_onGround, s_Damage);
        EndCombo(true);
        system.Land();

        // Forward relative to ground
        Vector3 forward = Vector3.ProjectOnPlane(tf.forward, state.ground.normal).normalized;
        // If facing projects almost onto the normal, the flat travel direction, signed by that
        // projection, is used instead so LookRotation gets a usable forward.
        if (Mathf.Abs(forward.y) > 0.99f)
        {
            forward = rFlat.lDir * Mathf.Sign(forward.y);
        }

        // The snap to the ground hit point happens only after all the state changes above.
        tf.position = state.ground.point;

        // Rotate
        targetRot = Quaternion.LookRotation(forward);

        sound.Play(sound.s_thud, sound.sources.body);
        camOrbit.position = selfOrbit.position;
    }

    IEnumerator CrashLand(float seconds)
    {
        // The damaged check happens before the wait; after it, a living rider stands up and gets a
        // default-length invulnerability.
        if (state.state >= s_Damage)
        {
            anim.Emote("Damage", seconds, true);
            yield return new WaitForSeconds(seconds);
            // At zero health the rider stays in the damaged state.
            if (state.health > 0)
            {
                ChangeState(s_onGround, 0);
                system.StartCoroutine(Invul(true, 0f));
            }
        }
    }

    private void Vault(RaycastHit contact)
    {
        // No trying to turn at an obstacle
        if (!(state.fakie ^ turnLand) && state.state != s_Vault)
        {
            // The check above needs fakie and turnLand to match, and no vault already in progress;
            // a held turn is resolved as a 180 first.
            if (turnLand)
            {
                TurnLand(false);
            }
            Vector3 localPoint = tf.InverseTransformVector(contact.point - tf.position).normalized;
            // A fixed upward kick of 35; the coroutine then pushes into and over the wall each
            // step.
            ApplyForce(tf.up * 35);
            // Coroutines run on the system object, so they keep running from there.
            system.StartCoroutine(Vault(0.5f, -contact.normal));
            Action("Vault", 0.5f);
            sound.Stop(sound.sources.footL);
            sound.Stop(sound.sources.footR);
        }
    }

    private IEnumerator Vault(float seconds, Vector3 force)
    {
        // Sets state 350, so input and physics treat the rider as vaulting.
        ChangeState(s_inAir, s_Vault);
        Vector2 colBase = new Vector2(handling.body.radius, handling.body.height);
        float t = 0f;
        while (t < seconds)
        {
            // The body collider starts at zero size and grows back linearly over the vault,
            // letting the rider pass the wall edge.
            handling.body.radius = colBase.x * (t / seconds);
            handling.body.height = colBase.y * (t / seconds);
            ApplyForce(force);
            yield return new WaitForFixedUpdate();
            t += Time.fixedDeltaTime;
        }
        handling.body.radius = colBase.x;
        handling.body.height = colBase.y;
        // Vault ends in plain air (0), and the collider is restored to its size from before the
        // vault.
        ChangeState(-1, s_inAir);
    }

    private void Grind(Collider other)
    {
        // Contacts with another rail while grinding are ignored; rail-to-rail moves happen in
        // GrindUpdate.
        if (state.state != s_onRail)
        {
            GrindableWaypoint waypoint = other.gameObject.GetComponent<GrindableWaypoint>();
            if (waypoint != null)
            {
                Grind(waypoint);
            }
        }
    }

    private void Grind(GrindableWaypoint waypoint)
    {
        // Entering a rail clears vert, records the rail, and cancels the current action before
        // picking a grind trick and sound.
        Hitbox(false, true, false);
        vert = false;
        vertAir = false;
        state.currentRail = waypoint;
        ActionCancel(false);

        // Choose a grind.
        string prefix = string.Empty;
        // A held turn makes it a 180 entry; the prefix depends on the stance after the turn.
        if (turnLand)
        {
            TurnLand(false);
            if (state.fakie)
            {
                prefix = WRiderTrickControl.p_alleyOop;
            }
            else
            {
                prefix = WRiderTrickControl.p_halfCab;
            }
        }
        else if (state.fakie)
        {
            prefix = WRiderTrickControl.p_zerospin;
        }
        // The grind trick is picked at random from the handling list.
        int selection = Random.Range(0, handling.tricks.grinds.Length);
        trickControl.Grind(
            handling.tricks.grinds[selection],
            selection,
            prefix
        );

        sound.Grind(
            waypoint,
            handling.tricks.grinds[selection].footing,
            true
        );

        anim.Grind(true);

        // Start state
        ChangeState(s_onRail, 0);

        // Snap
        Transform rail = waypoint.transform;
        // Position is projected onto the rail's local z axis, removing sideways and vertical
        // offset.
        Vector3 relativePos = rail.InverseTransformVector(tf.position - rail.position);
        relativePos.x = 0;
        relativePos.y = 0;
        // Kept 0.01 inside both ends so the first GrindUpdate doesn't see the rider past an edge.
        relativePos.z = Mathf.Clamp(relativePos.z, 0.01f, waypoint.length - 0.01f);
        relativePos = rail.position + rail.TransformVector(relativePos);

        // Forward is relative: But we use direction of travel to prevent backwards grinds
        Vector3 frwd = rail.forward;
        // Rails steeper than |forward.y| 0.6 use travel direction for facing; shallower ones use
        // which way the rider faced.
        float upDot = Mathf.Abs(frwd.y);
        float frwdDot = Vector3.Dot(frwd, gVel.dir);
        // Mathf.Sign returns 1 for 0, so sliding exactly across the rail counts as forward.
        float initial = Mathf.Sign(frwdDot);
        // Bias of magnitude 1 or more forces the direction; smaller bias nudges it, e.g. moving
        // backward (-1) with bias 0.5 gives -0.5, halving the launch force below.
        if (Mathf.Abs(waypoint.bias) >= 1) { initial = waypoint.bias; }
        else
        {
            initial = Mathf.Clamp(initial + waypoint.bias, -1, 1);
        }
        if (upDot > 0.6f)
        {
            grindDir = initial;
        }
        else
        {
            grindDir = Mathf.Sign(Vector3.Dot(frwd, tf.forward));
        }
        // The launch direction uses the biased sign; LookRotation below only needs its direction.
        frwd *= initial;

        // Set values
        tf.position = relativePos;
        state.jumpLandTimer = 1;
        targetRot = Quaternion.LookRotation(frwd, rail.up);

        // Speedbump
        float boost = Mathf.Lerp(handling.misc.grind.boost, 0, gVel.speed / state.properties.speedCap);

        // Apply force and physics
        ApplyPhysics(handling.physics.grind);
        // Entry speed is current speed scaled by the grind profile, capped at its speed cap.
        float speed = Mathf.Clamp(gVel.speed * handling.physics.Speed(handling.physics.grind), 0f, handling.physics.SpeedCap(handling.physics.grind));
        // Boost shrinks from the full grind boost at rest to 0 at the speed cap; the result
        // replaces velocity.
        ApplyForce(frwd * (speed + boost), true);

        // Points
        DashIncrement(handling.misc.dash.grind.increment);
        // Grinding throws off grabbers, starts a combo and adds grind points.
        ThrowMooks();
        state.inCombo = true;
        state.comboScore += system.scoring.pointValues.grind;
    }

    private void GrindUpdate()
    {
        GrindableWaypoint way = state.currentRail;
        // Distance along the current waypoint segment from its origin.
        float posOnRail = way.transform.InverseTransformVector(tf.position - way.transform.position).z;

        // Handling
        Transform local = way.transform;
        float slope = Vector3.Dot(local.forward, Vector3.up);
        // Velocity with its along-rail part removed; subtracting it below keeps the rider on the
        // rail line.
        Vector3 newForce = local.InverseTransformVector(vel.raw);
        newForce.z = 0;
        newForce = local.TransformVector(newForce);

        // Gravity along the rail: rails rising forward push backward and falling ones pull
        // forward, scaled by the rail's own gravity factor.
        float newGrav = slope * (handling.physics.Gravity(handling.physics.grind) * 0.5f) * state.currentRail.gravity;
        ApplyForce(-(newForce + local.forward * newGrav));

        // Points
        float speed = handling.physics.NormByCap(gVel.speed, handling.physics.grind);
        // Dash builds with speed normalised to the grind cap.
        DashGain(Mathf.Clamp01(speed) * handling.misc.dash.grind.gain);

        //Animation
        if (action != 0)
        {
            anim.Spark(gVel.speed, vel.dir, handling.physics.SpeedCap(handling.physics.grind));
        }
        else
        {
            anim.Grind(gVel.speed, vel.dir, handling.physics.SpeedCap(handling.physics.grind));
        }

        // Edges
        if (posOnRail > way.length)
        {
            // Each branch ends with a break, so at most one segment change happens per step.
            while (posOnRail > way.length)
            {
                posOnRail -= way.length;
                if (way.next == null)
                {
                    // Exit force
                    float minSpeed = handling.misc.grind.minExitSpeed;
                    // Leaving the end of the last segment gives an exit push that is full at
                    // standstill and fades to 0 at minExitSpeed.
                    Vector3 f = state.currentRail.transform.forward * minSpeed * (1 - Mathf.Clamp01(gVel.speed / minSpeed));
                    ApplyForce(f);
                    // grindTimer 1 blocks grabbing a rail again at once; see the trigger radius in
                    // PhysUpdate.
                    grindTimer = 1;
                    anim.Grind(false);
                    ChangeState(s_inAir);
                    break;
                }
                // The grind sound changes only when the next segment's material differs.
                if (way.next.material != state.currentRail.material)
                {
                    sound.Grind2(
                        way.next,
                        anim.footing,
                        true
                    );
                }
                state.currentRail = way.next;
                way = state.currentRail;
                posOnRail = way.transform.InverseTransformVector(tf.position - way.transform.position).z;
                posOnRail = Mathf.Clamp(posOnRail, 0f, way.length);
                // The rider is snapped onto the new segment and velocity is redirected along it at
                // the same speed.
                tf.position = way.transform.position + way.transform.forward * posOnRail;
                ApplyForce(way.transform.forward * gVel.speed, true);
                break;
            }
        }
        else if (posOnRail < 0)
        {
            while (posOnRail < 0)
            {
                posOnRail += state.currentRail.length;
                if (way.previous == null)
                {
                    // Running off the start of the first segment pushes backwards with a fixed
                    // 10-unit base instead of minExitSpeed.
                    Vector3 f = state.currentRail.transform.forward * 10 * (1 - Mathf.Clamp01(gVel.speed / 10));
                    ApplyForce(-f);
                    grindTimer = 1;
                    anim.Grind(false);
                    ChangeState(s_inAir);
                    break;
                }
                if (way.previous.material != state.currentRail.material)
                {
                    sound.Grind2(
                        way.previous,
                        anim.footing,
                        true
                    );
                }
                state.currentRail = way.previous;
                way = state.currentRail;
                posOnRail = way.transform.InverseTransformVector(tf.position - way.transform.position).z;
                posOnRail = Mathf.Clamp(posOnRail, 0f, way.length);
                tf.position = way.transform.position + way.transform.forward * posOnRail;
                ApplyForce(-way.transform.forward * gVel.speed, true);
                break;
            }
        }

        // A rider that left the rail in this call keeps grindTimer at 1.
        if (state.state == s_inAir)
        {
            grindTimer = 1;
        }
        else
        {
            // Smooth blending between waypoint forwards -because we want to rotate while riding-
            Vector3 fwd = state.currentRail.transform.forward;
            Vector3 up = state.currentRail.transform.up;
            // Facing is blended with the neighbouring segment within 30% of the segment's length
            // of a joint.
            float padding = way.length * 0.3f;
            if (posOnRail > way.length - padding && way.next != null)
            {
                GrindableWaypoint nextWay = way.next;
                // 0 at the start of the blend zone, 1 at the joint; minus 0.5 and Lerp's clamp
                // mean blending begins halfway into the zone and reaches an even mix at the joint.
                float sideways = (posOnRail - (way.length - padding)) / padding;
                fwd = Vector3.Lerp(way.transform.forward, nextWay.transform.forward, sideways - 0.5f);
                up = Vector3.Lerp(way.transform.up, nextWay.transform.up, sideways - 0.5f);
            }
            else if (posOnRail < padding && way.previous != null)
            {
                GrindableWaypoint lastWay = way.previous;
                // On the incoming side the value runs 0 to 1 from the joint; plus 0.5 gives an
                // even mix at the joint, fully the current segment halfway into the zone.
                float sideways = posOnRail / padding;
                fwd = Vector3.Lerp(lastWay.transform.forward, way.transform.forward, sideways + 0.5f);
                up = Vector3.Lerp(lastWay.transform.up, way.transform.up, sideways + 0.5f);
            }

            // grindDir, fixed on entry, decides whether the rider faces along or against the
            // rails.
            targetRot = Quaternion.LookRotation(fwd * grindDir, up);
        }
    }

    public void ApplyForce(Vector3 force, bool replace = false)
    {
        // Forces here are direct velocity changes, not rigidbody forces: replace sets velocity
        // outright, otherwise it is added.
        if (replace)
        {
            rigidBody.velocity = force;
        }
        else
        {
            rigidBody.velocity += force;
        }
    }

    public void StorePosRot()
    {
        storedPos = tf.position;
        storedRot = tf.rotation;
    }

    public void RestorePosRot()
    {
        // The camera is moved by the same offset it had, so it jumps with the rider instead of
        // sweeping across.
        Vector3 offset = cam.transform.position - transform.position;
        cam.movement.targetPos = storedPos + offset;
        cam.transform.position = storedPos + offset;
        tf.position = storedPos;
        targetRot = storedRot;
        tf.rotation = storedRot;
        ApplyForce(Vector3.zero, true);
    }

    public void Teleport(Vector3 to)
    {
        // A rider on a rail becomes airborne by direct assignment, without animator state
        // triggers.
        if (state.state == s_onRail)
        {
            state.state = s_inAir;
        }
        Vector3 offset = cam.transform.position - tf.position;
        tf.position = to;
        CamOrbit.Teleport(cam, to, tf.rotation);
        ApplyForce(Vector3.zero, true);
    }

    public void Rotate(Quaternion rot)
    {
        targetRot = rot;
        tf.rotation = rot;
        CamOrbit.Teleport(cam, tf.position, tf.rotation);
    }

    private void CenterCamera()
    {
        Vector3 dir = transform.forward;
        if (state.fakie)
        {
            dir = -transform.forward;
        }
        // A fakie rider's camera centres on the travel direction behind the model.
        cam.orbit.Center(dir);
    }

    public void DashWindow(float seconds)
    {
        // Only a grounded rider gets a window, and only while canDash holds and not fakie;
        // otherwise any window is closed.
        if (state.state == s_onGround)
        {
            if (canDash && !state.fakie)
            {
                state.canDash = seconds;
            }
            else
            {
                state.canDash = 0;
            }
        }
    }

    private void TurnLand(bool plain = false)
    {
        ActionCancel(true);
        state.jumpLandTimer = 1f;
        // The rider flips 180° at once about its up axis and the stance toggles.
        tf.rotation = Quaternion.LookRotation(-tf.forward, tf.up);
        anim.EaseOutLerp("Air/Air", 0, 1);
        state.fakie = !state.fakie;
        // Only plain landings announce the 180 trick; grinds and wallrides add their own prefix.
        if (plain)
        {
            system.Trick(
                system.universalTricks[system.utr_180],
                WGame.BoolFork(!state.fakie, WRiderTrickControl.p_180, WRiderTrickControl.p_halfCab),
                true
            );
        }
    }

    private void Turn()
    {
        bool evade = false;
        // Turn evades only when grounded, riding forward, off stairs, fast enough for
        // SpecialCheck, with no action running; otherwise it becomes a turning jump, including
        // from rails and walls.
        if (state.state == s_onGround && !state.fakie && !stairs)
        {
            if (SpecialCheck() && action == 0)
            {
                evade = true;
            }
        }
        if (evade)
        {
            Evade();
        }
        else
        {
            GroundJump(true);
        }
    }

    public void Evade()
    {
        Action("Evade", 0.35f);
    }

    public void Crouch(bool crouch)
    {
        // Crouching swaps head, body and hurtbox for the crouch collider; Grabbed checks the
        // crouch flag to evade mooks.
        Hitbox(!crouch, !crouch, crouch, !crouch);
        state.crouch = crouch;
    }

    public void Hitbox(bool head, bool body, bool crouch, bool hurtbox = true)
    {
        handling.head.enabled = head;
        handling.body.enabled = body;
        handling.crouch.enabled = crouch;
        anim.hitbox.enabled = hurtbox;
    }

    private void DashIncrement(float strength, bool sparks = false, bool landing = false)
    {
        // Dash is changed by gainFactor times strength and kept within 0 to dashCap; cappedDash is
        // the 0 to 1 part used for display and drift.
        state.dash += handling.misc.dash.gainFactor * strength;
        state.dash = Mathf.Clamp(state.dash, 0f, handling.misc.dash.dashCap);
        state.cappedDash = Mathf.Clamp01(state.dash);
        if (sparks)
        {
            anim.DashSparks();
            if (landing)
            {
                anim.Spark(0);
            }
            else
            {
                anim.Spark(anim.stride);
            }
            sound.Play(
                sound.s_dash,
                sound.sources.body
            );
            dashAction = 1f;
        }
        // Every increment closes the dash window, so a new DashWindow call is needed before the
        // next ground dash.
        state.canDash = 0;
    }

    private void DashGain(float gain)
    {
        // Continuous gain: called once per step, it adds gainFactor times gain over each 60 steps.
        state.dash += handling.misc.dash.gainFactor * gain / 60;
        state.dash = Mathf.Clamp(state.dash, 0f, handling.misc.dash.dashCap);
        state.cappedDash = Mathf.Clamp01(state.dash);
        state.canDash = 0;
    }

    private void DashDecay(float decay)
    {
        if (decay > 0)
        {
            // Countdown takes seconds per unit, so decay value d empties d units of dash a second.
            state.dash = WGame.Countdown(state.dash, 1 / decay);
            state.cappedDash = Mathf.Clamp01(state.dash);
        }
    }

    private void Trick(Vector3 force, bool special = false)
    {
        WRiderAirTrick trick = null;
        int i = 0; bool fail = false;
        Vector3 lift = Vector3.zero;
        // Trick behaviour is chosen by the phase from TrickCheck and whether turn is held.
        int trickPhase = TrickCheck();

        // Button
        if (vinput.turn.isDown)
        {
            if (special)
            {
                // SPECIAL TRICK
                if (trickPhase == 1 && SpecialCheck(0.9f))
                {
                    // Special: turn held on a trick press in phase 1 with speed × dash above 0.9.
                    // Dash is set to 1 and trickTimer to 1.
                    lift += Vector3.up * handling.misc.air.trickForce.y;
                    state.dash = 1;
                    trick = handling.tricks.special;
                    trickControl.length = 1f;
                    trickControl.grab = false;
                    state.comboScore += system.scoring.pointValues.airTrick3;
                    Action("Trick/Special", 0.6f);
                    anim.Emote("Trick", 1f, false);
                    sound.voice.Voice(sound.voice.bigAir);
                    state.trickTimer = 1f;
                }
            }
            else
            {
                // GRAB TRICK
                if (trickPhase == 3 && SpecialCheck())
                {
                    // Turn during a running grab at enough speed turns it into a random flip with
                    // half the lift.
                    lift += Vector3.up * (handling.misc.air.trickForce.y * 0.5f);
                    DashIncrement(handling.misc.dash.air.increment);
                    ActionCancel("Trick/Trick");
                    i = Random.Range(0, handling.tricks.flips.Length);
                    trick = handling.tricks.flips[i];
                    trickControl.length = 1f;
                    trickControl.grab = false;
                    state.comboScore += system.scoring.pointValues.airTrick2;
                    Action("Trick/360 Trick", 0.7f);
                    anim.Emote("Trick", 1f, false);
                    if (!sound.voice.source.isPlaying)
                    {
                        sound.voice.Voice(sound.voice.trick);
                    }
                    state.trickTimer = 1f;
                }
            }
        }
        else
        {
            // Without turn, a trick press with no trick running (-1) or late in a trick (1) starts
            // a random grab.
            if (Mathf.Abs(trickPhase) == 1)
            {
                // GRAB
                i = Random.Range(0, handling.tricks.grabs.Length);
                trick = handling.tricks.grabs[i];
                DashIncrement(handling.misc.dash.air.increment * 0.5f);
                Action("Trick/Trick");
                trickControl.length = handling.misc.air.grabTimeFactor;
                trickControl.grab = true;
                state.comboScore += system.scoring.pointValues.airTrick1;
                state.trickTimer = 1.01f + (1 - trickControl.length);
                lift += Vector3.up * handling.misc.air.trickForce.y;
            }
            else
            {
                // Pressing during a grab or the middle of a trick (phases 3 and 2) panics instead.
                fail = trickPhase == 2 | trickPhase == 3;
            }
        }

        // Execute trick stuff
        if (fail)
        {
            Panic();
        }
        else if (trick != null)
        {
            state.inCombo = true;
            // BoolFork picks the prefix by stance; tricks from either stance go to trickControl
            // with it.
            string prefix = WGame.BoolFork(state.fakie, string.Empty, WRiderTrickControl.p_fakie);
            trickControl.Trick(trick, i, prefix);
            // The horizontal kick scales with the given direction and stick strength; lift is
            // added unscaled.
            ApplyForce(force * handling.misc.air.trickForce.x * rRide + lift);
        }
    }

    private int TrickCheck()
    {
        int r = 0;
        float timer = state.trickTimer;
        Vector2 bail = handling.misc.air.bailThreshold;
        // Phases: 3 grab in progress (>= 1.01), 2 above bail.x, 1 between bail.y and bail.x, -1 no
        // trick (exactly -1), 0 otherwise.
        if (timer >= 1.01f)
        {
            r = 3;
        }
        else if (timer > bail.y)
        {
            if (timer > bail.x)
            {
                r = 2;
            }
            else
            {
                r = 1;
            }
        }
        else
        {
            // Only exactly -1 marks no trick; this also clears the grab flag.
            if (timer == -1)
            {
                r = -1;
                trickControl.grab = false;
            }
        }

        return r;
    }
    private bool SpecialCheck(float threshold)
    {
        // True when speed normalised to the dash cap, times current dash, exceeds the threshold.
        return handling.physics.NormByCap(gVel.speed, handling.physics.dash) * state.dash > threshold;
    }

    private bool SpecialCheck()
    {
        return SpecialCheck(handling.misc.dash.trickThreshold);
    }

    private Vector3 JumpForce(Vector3 up)
    {
        // A zero up vector falls back to the rider's current up.
        if (up == Vector3.zero)
        {
            up = tf.up;
        }
        Vector3 force = up * handling.misc.air.baseJump;
        // Horizontal carry: current flat velocity turned toward the stick at the same speed, by
        // jumpInfluence times stick strength.
        force += Vector3.Lerp(rFlat.raw, targetDir * rFlat.speed, handling.misc.air.jumpInfluence * rRide);
        if (vert)
        {
            if (Mathf.Abs(state.ground.normal.y) < handling.misc.ground.vertJumpThreshold)
            {
                Vector3 flatNorm = WGame.Flatten(state.ground.normal);
                // From steep vert the jump loses its horizontal part along the ramp's flattened
                // normal, so the rider rises along the ramp plane.
                force = Vector3.ProjectOnPlane(force, flatNorm);
            }
        }
        return force;
    }

    private void Jump(Vector3 force, bool upright = true)
    {
        // Jumping ends any crouch and disables the head collider until landing.
        Crouch(false);
        Hitbox(false, true, false);
        ActionCancel(false);
        Action("Jump", 1f);
        anim.Emote("Jump", 1f, false);
        state.jumpLandTimer = 1;
        anim.air = 1;
        // Jumps from vert pass upright false so the steep ground normal is kept for vertAir
        // physics.
        if (upright)
        {
            state.ground.normal = Vector3.up;
        }
        // State, physics profile and velocity are set in that order; the force replaces velocity
        // rather than adding to it.
        ChangeState(s_inAir);
        ApplyPhysics(handling.physics.jump);
        ApplyForce(force, true);
        anim.Spark();
        sound.Play(sound.s_jump);
        ThrowMooks();
    }

    private void GroundJump(bool turn = false)
    {
        Vector3 upright = tf.up;
        vertAir = false;
        // On steep vert, jumps go straight up in world space and enter vertAir; a turn on gentler
        // vert jumps with half the upward push.
        if (vert)
        {
            if (Mathf.Abs(state.ground.normal.y) < handling.misc.ground.vertJumpThreshold)
            {
                upright = Vector3.up;
                vertAir = true;
            }
            else if (turn)
            {
                upright *= 0.5f;
            }
        }
        Vector3 force = JumpForce(upright);
        Jump(force, !vert);
        if (!turn)
        {
            // Turning jumps keep the combo's start point; normal jumps reset it here.
            state.comboStartPoint = tf.position;
        }
        sound.voice.Voice(sound.voice.jump);
    }

    private void GrindJump()
    {
        anim.Grind(false);
        // grindTimer 1 keeps the rail just left from catching the rider again.
        grindTimer = 1;
        anim.air = 1;
        anim.model.SetFloat("Grind/Grind", 0);
        Vector3 force = JumpForce(state.currentRail.transform.up);
        Jump(force);
        sound.voice.Voice(sound.voice.jump);
    }

    private void Land(bool silent = false)
    {
        Hitbox(true, true, false);
        ApplyPhysics(handling.physics.ground);
        ActionCancel(false);
        anim.Grind(false);
        vertAir = false;

        // Only exactly s_Damage (damaged in air) becomes a crash landing; other states land
        // normally.
        if (state.state == s_Damage)
        {
            CrashLand();
        }
        else
        {
            ChangeState(s_onGround, 0);
            // trickTimer above bail.x means the trick wasn't finished and the rider bails.
            if (state.trickTimer > handling.misc.air.bailThreshold.x)
            {
                Bail();
            }
            else
            {
                // Landing within bail.y of the bail limit gets a clean-trick dash bonus, e.g. with
                // limits (0.5, 0.1) timers from above 0.4 up to 0.5 qualify.
                if (state.trickTimer > handling.misc.air.bailThreshold.x - handling.misc.air.bailThreshold.y)
                {
                    DashIncrement(handling.misc.dash.cleanTrickBonus, true);
                }
                if (turnLand)
                {
                    TurnLand(true);
                }
            }
        }

        // General landings
        anim.air = 0;
        anim.model.SetFloat("Air/Air", 0);

        Vector3 forward = Vector3.ProjectOnPlane(tf.forward, state.ground.normal);
        // When tilted more than about 49° from the ground normal (dot < 0.65), the rider is
        // snapped to the ground point.
        if (Vector3.Dot(tf.up, state.ground.normal) < 0.65f)
        {
            tf.position = state.ground.point;
        }
        if (!silent)
        {
            anim.EmoteCancel(false);
            state.jumpLandTimer = 1;
            sound.Stop(sound.sources.footL);
            sound.Stop(sound.sources.footR);
            sound.Play(sound.s_land);
        }
        EndCombo();
        system.Land();
    }

    private void Wallride(Vector3 point, Vector3 normal)
    {
        Hitbox(false, true, false);

        // Check for tricks
        string prefix = string.Empty;
        if (turnLand)
        {
            TurnLand(false);
            if (state.fakie)
            {
                prefix = WRiderTrickControl.p_alleyOop;
            }
            else
            {
                prefix = WRiderTrickControl.p_halfCab;
            }
        }
        else if (state.fakie)
        {
            prefix = WRiderTrickControl.p_fakie;
        }

        // Animate
        anim.Grind(false);
        ActionCancel(false);

        // Vector is 2d off of incoming normal
        Vector3 xz = new Vector3(normal.x, 0, normal.z).normalized;

        // Force is compliment of normal relative to our forward
        Vector3 force = Vector3.Cross(xz, Vector3.up);
        // The wall tangent's sign follows travel (weighted twice) plus stick, so the rider
        // continues roughly the way it was going.
        force *= Mathf.Sign(Vector3.Dot((rFlat.dir * 2 + targetDir).normalized, force));

        // Transition speed
        float ourSpd = Mathf.Clamp(gVel.speed * handling.physics.Speed(handling.physics.wallride), 0f, handling.physics.SpeedCap(handling.physics.wallride));
        // Speed is the current speed through the wallride profile, capped at its speed cap, plus a
        // fixed boost.
        Vector3 newForce = force * (ourSpd + handling.misc.wallride.boost);

        // Already on a wall
        if (state.state == s_onWall && state.slideHit.normal != normal)
        {
            // Moving onto a different wall while already wallriding keeps the current vertical
            // velocity.
            newForce += Vector3.up * vel.raw.y;
        }

        ApplyPhysics(handling.physics.wallride);
        ApplyForce(newForce, true);

        // Points etc.
        if (state.state != s_onWall)
        {
            system.Trick(system.universalTricks[system.utr_wallride], prefix, false);
            DashIncrement(handling.misc.dash.wallride.increment);

            // Timer and sound - state timer is capped at 1 + cappedDash for 1 grace second for wall tricks
            state.wallrideTimer = 1 + Mathf.Clamp01(state.dash);
            // Only the first wall contact scores, gains dash and starts loops; a chained wall only
            // updates state without triggers.
            sound.Loop(
                sound.l_wallride,
                sound.sources.footL
            );
            sound.Loop(
                sound.l_wallride,
                sound.sources.footR
            );
            anim.Dust(point, gVel.speed, vel.dir);
            ChangeState(s_onWall);
        }
        else
        {
            // Chained walls stay in 300 without re-firing the Wallride trigger.
            ChangeState(-1, s_onWall);
        }
        state.slideHit.point = point;
        state.slideHit.normal = normal;
        state.inCombo = true;
        state.comboScore += system.scoring.pointValues.wallride;
    }

    private void WallJump()
    {
        // Wall jumps push away from the wall as well as up.
        Vector3 normForce = state.slideHit.normal * handling.misc.wallride.jumpKickback;
        Vector3 force = normForce + JumpForce(tf.up);
        Jump(force);
        sound.voice.Voice(sound.voice.jump);
    }

    private void Panic()
    {
        // Force
        Vector3 force = Vector3.up * -vel.raw.y;
        // A panic cancels vertical velocity; in vert air it instead pushes 10 units into the ramp
        // and ends vertAir.
        if (vertAir)
        {
            force = -state.ground.normal * 10;
            state.ground.normal = Vector3.up;
            vertAir = false;
        }
        ApplyForce(force);

        // Other handling
        state.trickTimer = handling.misc.air.bailThreshold.y;
        // Takes 20% of dash (times gainFactor) and sets trickTimer to bail.y, the start of phase
        // 1, so a new trick can follow.
        DashIncrement(-state.dash * 0.2f);
        Action("Trick/Cancel", 1f);
    }

    // Nobody got hurt or knocked over, just a dumb weird trick or no landing.
    private void Bail()
    {
        // A bail takes 80% of dash and pushes back against flat travel in proportion to how much
        // of the trick was left.
        DashIncrement(-state.dash * 0.8f);
        ApplyForce(-rFlat.raw * state.trickTimer * 0.5f);
        Action("Trick/Bail");
        EndCombo();
    }

    public void Deparent()
    {
        tf.SetParent(null, true);
        // Scale is reset to one after unparenting, matching GroundCheck's rule that only
        // unit-scale bodies are parented to.
        tf.localScale = Vector3.one;
    }

    private void Drift(bool on)
    {
        state.drift = on;
        anim.model.SetBool("Bools/Drift", on);
    }

    private void Action(string param, float time = 0f)
    {
        // Time shifts the action timer: default gives 1, -2 gives -1 (held), -1 gives 0. A fresh
        // random value is set before each trigger.
        action = 1f + time;
        anim.model.SetFloat("Random", Random.Range(0, 1f));
        anim.model.SetTrigger("Triggers/" + param);
    }

    private void ChangeState(int baseState, int modifier = 0)
    {
        // A real base state fires its animator trigger and resets the other three, so only one
        // state trigger is pending.
        if (baseState > -1)
        {
            string[] triggers = new string[] { "Air", "Land", "Grind/Grind", "Wallride" };
            int[] states = new int[] { s_inAir, s_onGround, s_onRail, s_onWall };
            for (int i = 0; i < states.Length; i++)
            {
                if (triggers[i] != string.Empty)
                {
                    if (baseState == states[i])
                    {
                        anim.model.SetTrigger("Triggers/" + triggers[i]);
                    }
                    else
                    {
                        anim.model.ResetTrigger("Triggers/" + triggers[i]);
                    }
                }
            }
        }
        else
        {
            // Base -1 skips animator triggers and counts as air, so the stored state is just the
            // modifier, e.g. ChangeState(-1, s_onGround) gives 100.
            baseState = s_inAir;
        }
        // The sum is the single number every state check compares against.
        state.state = baseState + modifier;
    }

    private void Stairs(bool onStairs)
    {
        // On a change the body loop stops; entering stairs resets both foot sources to full volume
        // and pitch.
        if (onStairs != stairs)
        {
            sound.Stop(sound.sources.body2);
            if (onStairs)
            {
                sound.UpdateSource(
                        sound.sources.footL,
                        1f,
                        1f,
                        1f
                    );
                sound.UpdateSource(
                    sound.sources.footR,
                    1f,
                    1f,
                    1f
                );
            }
        }
        stairs = onStairs;
        anim.model.SetBool("Bools/Stairs", onStairs);
    }

    private void ActionCancel(string param)
    {
        anim.model.ResetTrigger("Triggers/" + param);
    }

    private void ActionCancel(bool killNow = false)
    {
        action = 0;
        if (killNow)
        {
            // Killing now drops animator layer 1 to zero weight immediately instead of letting
            // BlendUpdate fade it.
            anim.model.SetLayerWeight(1, 0);
        }
    }

    public void Spotted()
    {
        sound.voice.Voice(sound.voice.spotted);
    }

    public void Grabbed(WMook byWhom, bool release = false)
    {
        if (release)
        {
            if (state.grabbedBy.Contains(byWhom))
            {
                state.grabbedBy.Remove(byWhom);
            }
        }
        else
        {
            // Crouching riders evade the grab instead of being caught.
            if (state.crouch)
            {
                sound.voice.Voice(sound.voice.evade);
            }
            else
            {
                if (!state.grabbedBy.Contains(byWhom))
                {
                    state.grabbedBy.Add(byWhom);
                }
                // A grab deals 10 damage with the invulnerability coroutine but no knockdown.
                Damage(10f, false, true);
                sound.voice.Voice(sound.voice.caught);
            }
        }
        // The eye target follows the first grabber in the list while any remain.
        grabbed = state.grabbedBy.Count > 0;
        if (grabbed)
        {
            anim.uveyes.overrideTarget = state.grabbedBy[0].transform;
        }
        else
        {
            anim.uveyes.overrideTarget = null;
        }
    }

    public void ThrowMooks()
    {
        if (grabbed)
        {
            // A copy is iterated, so grabbedBy can change during the ThrownOff calls without
            // breaking the loop.
            List<WMook> mooks = new List<WMook>(state.grabbedBy);
            for (int i = mooks.Count - 1; i >= 0; i--)
            {
                mooks[i].ThrownOff();
            }
        }
    }

    public void EndCombo(bool crash = false)
    {
        if (!crash)
        {
            system.EndCombo(state.comboScore);
            // Non-crash endings heal comboScore / 500 times comboHealFactor, e.g. 2500 points with
            // factor 1 heal 5.
            Heal(state.comboScore / 500f * handling.misc.comboHealFactor);
        }
        state.inCombo = false;
        // The big-combo voice plays above 10000 points even when the combo ended in a crash.
        if (state.comboScore > 10000)
        {
            sound.voice.Voice(sound.voice.bigCombo);
        }
        state.comboScore = 0;
    }

    public void Damage(float damage, bool knockdown = false, bool invul = true)
    {
        // All damage is ignored while invulnerable, including knockdowns from hazards.
        if (!state.invulnerable)
        {
            // Damage pulls the rider off a graffiti spot first.
            if (graffiti.onscreen)
            { Graffiti(true, false); }
            state.health -= damage;
            // At zero or below, GameOver runs before the HUD update.
            if (state.health <= 0)
            {
                GameOver();
            }
            system.Damage(state.health);
            if (invul)
            {
                system.StartCoroutine(Invul(true, 0f));
            }
            anim.Emote("Damage", 0f, true);
            sound.voice.Voice(sound.voice.damage);
            if (knockdown)
            {
                // Knockdown bounces the rider backward from a forward velocity of 40.
                Crash(tf.forward * 40, -tf.forward, true);
            }
        }
    }

    public void Heal(float healthBonus)
    {
        state.health += healthBonus;
        // Healing is capped at the health from Init and floored at 0.
        state.health = Mathf.Clamp(state.health, 0, baseHealth);
        system.Heal(state.health);
    }

    private int invulCount;
    public IEnumerator Invul(bool flash = true, float seconds = 0)
    {
        // Each Invul takes the next number; one that a newer Invul has overtaken ends without
        // clearing invulnerability or the shade, which the newer one still holds.
        int count = ++invulCount;
        // A seconds value of 0 means the default hit invulnerability time.
        if (seconds == 0)
        {
            seconds = handling.misc.hitInvulTime;
        }
        state.invulnerable = true;
        anim.Shade(new Color(0.8f, 0.1f, 0.1f, 0.75f), true);
        yield return new WaitForSeconds(seconds);
        if (count != invulCount) yield break;
        state.invulnerable = false;
        anim.Shade(Color.white, false);
    }
    public void EnableInvul(bool enable)
    {
        // Sets the flag directly and always restores the normal shade, even when enabling.
        state.invulnerable = enable;
        anim.Shade(Color.white, false);
    }

    public void GameOver()
    {
        ThrowMooks();
        Action("Dead");
        // Death reuses a knockdown crash, so the rider ends up damaged and invulnerable.
        Crash(tf.forward * 20, -tf.forward, true);
        anim.Die();
        system.GameOver();
    }

    public void Stride(int side)
    {
        // Side values other than -1 and 1 are normalised: 0 stays 0 and anything else becomes 1;
        // the stride only changes while grounded with no action.
        if (!(side == -1 || side == 1))
        {
            if (side == 0)
            {
                side = -side;
            }
            else
            {
                side = 1;
            }
        }
        if (state.state == s_onGround && action == 0)
        {
            anim.stride = side;
        }
    }

    public void S_Ride(int side)
    {
        if (canStep)
        {
            int foot = sound.s_ride;
            // Step sound instead of the ride sound on stairs or below dash speed.
            if (stairs || !canDash)
            {
                foot = sound.s_step;
            }
            AudioSource source = sound.sources.footR;
            // Side -1 or lower plays on the left foot; anything else on the right. A foot that is
            // still playing isn't restarted.
            if (side <= -1)
            {
                source = sound.sources.footL;
            }
            if (!source.isPlaying)
            {
                sound.Play(
                    foot,
                    source
                );
            }
        }
    }

    /// <summary>
    /// The int argument is unused; the dust coroutine runs on the system object.
    /// </summary>
    public void DustOverSeconds(float seconds, int dummy)
    {
        system.StartCoroutine(DustOverSeconds(seconds));
    }

    IEnumerator DustOverSeconds(float seconds)
    {
        float t = 0;
        // Dust is emitted once per physics step for the given seconds while grounded.
        while (t < seconds)
        {
            if (state.state == s_onGround)
            {
                anim.Dust(1, vel.dir);
            }
            else
            {
                // Leaving the ground ends the loop early by jumping t to the end.
                t = seconds;
            }
            yield return new WaitForFixedUpdate();
            t += Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Reruns the cloth and collider setup every time the rider is enabled, not only at Init.
    /// </summary>
    private void OnEnable()
    {
        UnitySucks();
    }

    public void UnitySucks()
    {
        // The cloth is toggled and mesh colliders removed on every enable, before physics runs. A
        // rider without a mesh (the animation controller allows one) has neither.
        if (anim.mesh == null) return;
        Cloth ordinaryCloth = anim.mesh.GetComponent<Cloth>();
        ordinaryCloth.enabled = false;
        ordinaryCloth.enabled = true;
        MeshCollider[] meshes = anim.mesh.GetComponents<MeshCollider>();
        foreach (MeshCollider m in meshes)
        {
            Destroy(m);
        }
    }
}
