/*
 * Builds the three rider prefabs on first request and caches them by index; row i of every table
 * below belongs to rider i, so indexes run 0 to 2. Prefab is the entry point: on a cache miss it
 * runs Build inside PlayerLoop.Build. Build creates the rigidbody, colliders, physics and trick
 * tuning, tagging and model through the helpers below. It then moves the whole hierarchy onto the
 * rider layer and hands the root to PlayerLoop.Prefab. The static cache lives for the whole run,
 * so every later caller gets the same WRider.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The rider prefabs Nat, Zinnie and Jae. Units are a quarter metre (the speedometre divides by 4),
/// speeds and forces are per physics step as RiderProperties reads them: ground riding settles at
/// speed / friction (0.6 / 0.02 = 30 units a second), dashing toward 1 / 0.02 = 50.
/// </summary>
public static class Riders
{
    /// <summary>
    /// One slot per rider; null means not yet built. Its length of 3 matches the tables, so an
    /// index outside 0 to 2 throws IndexOutOfRangeException here, before anything is built.
    /// </summary>
    static WRider[] prefabs = new WRider[3];

    /// <summary>
    /// These tables are parallel. Adding a rider means adding a row to every one of them and
    /// growing prefabs to match.
    /// </summary>
    static readonly string[] names = { "Nat", "Zinnie", "Jae" };
    /// <summary>
    /// Three grab names per rider, turned into WRiderAirTrick entries by Tricks.
    /// </summary>
    static readonly string[][] grabs =
    {
        new[] { "Mute Grab", "Indy", "Stale Fish" },
        new[] { "Japan Air", "Method", "Tail Grab" },
        new[] { "Rocket Air", "Crossbone", "Liu Kang" },
    };
    /// <summary>
    /// Two flip names per rider.
    /// </summary>
    static readonly string[][] flips = { new[] { "360 Mute", "Flatspin 540" }, new[] { "Backflip", "Misty 540" }, new[] { "Corkscrew 720", "Rodeo 540" } };
    static readonly string[] specials = { "Sunset Flip", "Spray Spiral", "Double Cork" };
    /// <summary>
    /// Spray colours as RGBA, copied to tagging.sprayColour.
    /// </summary>
    static readonly Color[] colours = { new Color(1f, 0.4f, 0.2f, 1f), new Color(0.4f, 1f, 0.5f, 1f), new Color(0.3f, 0.5f, 1f, 1f) };

    public static WRider Prefab(int index)
    {
        // Built like a scene (wake-up deferred), so a prefab never wakes, wherever it is asked for.
        if (prefabs[index] == null)
            PlayerLoop.Build(() => prefabs[index] = Build(index));
        // The lambda writes the slot, so a second call for the same index finds it filled and
        // skips the build.
        return prefabs[index];
    }

    static WRider Build(int index)
    {
        // Runs before anything else in the build and ahead of the read of SystemPrefab.RiderLayer
        // at the end.
        SystemPrefab.Layers();
        string name = names[index];
        GameObject root = Make.Obj(name);
        root.tag = "Player";
        // Networked: the online server spawns it.
        root.AddComponent<NetworkIdentity>();
        Rigidbody body = root.AddComponent<Rigidbody>();
        // Unity's own gravity is off, so the per-state gravity values set in Tuning are the only
        // gravity this setup provides.
        body.useGravity = false;
        // Frozen rotation keeps collisions from tipping or spinning the body.
        body.constraints = RigidbodyConstraints.FreezeRotation;
        WRider rider = root.AddComponent<WRider>();
        rider.rigidBody = body;
        rider.sound = root.AddComponent<WRiderAudio>();
        rider.state.health = 100f;

        // Colliders: feet at the origin, 7 units (1.75 m) tall; the crouch capsule is off until a
        // Crouch event; the grind sphere at the feet, the wallride sphere round the body.
        RiderProperties h = rider.handling;
        // Each capsule is centred y units up. Head: 6.2 ± 0.9 spans 5.3 to 7.1. Body: 3.5 ± 2.5
        // spans 1 to 6. Crouch: 2.25 ± 1.75 spans 0.5 to 4.
        h.head = Capsule("head", root.transform, 6.2f, 0.8f, 1.8f, false);
        h.body = Capsule("body", root.transform, 3.5f, 1.2f, 5f, false);
        h.crouch = Capsule("crouch", root.transform, 2.25f, 1.2f, 3.5f, false);
        h.crouch.enabled = false;
        h.misc.grind.trigger = Sphere("grindTrigger", root.transform, 0f, 1f);
        h.misc.wallride.trigger = Sphere("wallrideTrigger", root.transform, 3.5f, 3f);

        // The index selects the per-rider multipliers in global.
        Tuning(h.physics, index);
        Misc(h.misc);
        WRiderTricks tricks = h.tricks;
        tricks.grabs = Tricks(grabs[index]);
        tricks.flips = Tricks(flips[index]);
        tricks.special = new WRiderAirTrick { name = specials[index] };
        // Every rider gets the same three grinds, unlike the per-index tables above.
        tricks.grinds = new[]
        {
            new WRiderGrind { name = "Soul", fakie = "Fakie Soul", alleyOop = "Top Soul", footing = 1 },
            new WRiderGrind { name = "Royale", fakie = "Fakie Royale", alleyOop = "", footing = -1 },
            new WRiderGrind { name = "Backslide", fakie = "", alleyOop = "", footing = 0 },
        };
        RiderGraffitiProperties tag = h.tagging;
        tag.artistNum = index;
        tag.sprayColour = colours[index];
        // Only index 1 gets a 1.3 factor; the other two stay at 1.
        tag.speedFactor = index == 1 ? 1.3f : 1f;
        tag.stages = new Sprite[3];
        string[] stages = { "tag", "throwup", "piece" };
        for (int i = 0; i < 3; i++)
            tag.stages[i] = new Sprite(new Rect(0, 0, 256 << i, 256)) { name = name + " " + stages[i] };

        // Model runs before SetLayer, so every child it creates is moved onto the rider layer too.
        Model(rider, name);
        SetLayer(root, SystemPrefab.RiderLayer);
        // The WRider is looked up on the object PlayerLoop.Prefab returns rather than taken from
        // the local rider reference.
        return PlayerLoop.Prefab(root).GetComponent<WRider>();
    }

    /// <summary>
    /// Per-state physics (speed, decel, cap, gravity, friction, control). Global scales them by
    /// rider: Nat is fast, Jae steers tighter, Zinnie is even. Gravity is 1.8 a step in the air, 1
    /// while jump is held, 0.3 on ground slopes; in the air the stick pushes only 0.1 a step.
    /// </summary>
    static void Tuning(RiderPhysicsProperties p, int index)
    {
        // Arguments are in State's order. Index 0 gets 1.1 on speed and cap, index 2 gets 1.25 on
        // control, and index 1 stays at 1 everywhere.
        p.global = State(index == 0 ? 1.1f : 1f, 1f, index == 0 ? 1.1f : 1f, 1f, 1f, index == 2 ? 1.25f : 1f);
        // The cap of 40 sits above the ground settle speed of 30, just as the dash cap of 60 sits
        // above its settle speed of 50.
        p.ground = State(0.6f, 2f, 40f, 0.3f, 0.02f, 1.5f);
        p.dash = State(1f, 2f, 60f, 0.3f, 0.02f, 1f);
        // Jump and air differ only in gravity, 1 against 1.8.
        p.jump = State(0.1f, 0.3f, 60f, 1f, 0.004f, 0.05f);
        p.air = State(0.1f, 0.3f, 60f, 1.8f, 0.004f, 0.05f);
        p.grind = State(1f, 1f, 60f, 1.5f, 0.003f, 0.05f);
        p.wallride = State(1f, 1f, 60f, 1.2f, 0.005f, 0.05f);
    }

    /// <summary>
    /// All six parameters are floats, so swapping two at a call site still compiles. Order matters.
    /// </summary>
    static RiderPhysics State(float speed, float decel, float cap, float gravity, float friction, float control)
    {
        return new RiderPhysics { speed = speed, decel = decel, speedCap = cap, gravity = gravity, friction = friction, control = control };
    }

    static void Misc(RiderMiscProperties m)
    {
        m.landableLayers = LayerMask.GetMask("Default", "Ground");
        m.hitInvulTime = 0.5f;
        m.comboHealFactor = 1f;
        m.ground.slopeTransitionSpeed = 10f;
        m.ground.rollFriction = 0.01f;
        RiderMiscDash d = m.dash;
        // Dash takes (increment, gain, decay). The ground gains nothing and decays 0.15; grind and
        // wallride have a decay of 0.
        d.ground = Dash(0.25f, 0f, 0.15f);
        d.air = Dash(0.25f, 0.3f, 0.05f);
        d.grind = Dash(0.2f, 0.6f, 0f);
        d.wallride = Dash(0.2f, 0.5f, 0f);
        d.cleanTrickBonus = 0.25f;
        // Jump 28 units a second up; a trick lifts 8 more; landing with the trick timer above 0.5
        // bails, between 0.3 and 0.5 is clean.
        RiderMiscAir a = m.air;
        a.baseJump = 28f;
        a.jumpInfluence = 0.5f;
        // The y component, 8, is the extra lift a trick gives.
        a.trickForce = new Vector2(4f, 8f);
        a.bailThreshold = new Vector2(0.5f, 0.2f);
        a.cameraOffset = 8f;
        a.groundCheckDistance = 1.5f;
        a.trickTime = 0.5f;
        m.grind.cameraOffset = 3f;
        m.grind.boost = 8f;
        m.grind.minExitSpeed = 20f;
        RiderMiscWallride w = m.wallride;
        w.minSpeed = 8f;
        // Wallride entry limits. The vault cone of 30 is wider than the crash cone of 20.
        w.tolerance = new Vector2(45f, 30f);
        w.vaultMinSpeed = 10f;
        w.vaultHeight = 3f;
        w.vaultCone = 30f;
        w.crashCone = 20f;
        w.cameraOffset = 4f;
        w.boost = 6f;
        w.time = 0.6f;
        w.jumpKickback = 20f;
    }

    static RiderDashProperties Dash(float increment, float gain, float decay)
    {
        return new RiderDashProperties { increment = increment, gain = gain, decay = decay };
    }

    /// <summary>
    /// Each name becomes its own trick in the same order; an empty array gives an empty result.
    /// </summary>
    static WRiderAirTrick[] Tricks(string[] trickNames)
    {
        WRiderAirTrick[] t = new WRiderAirTrick[trickNames.Length];
        for (int i = 0; i < t.Length; i++)
            t[i] = new WRiderAirTrick { name = trickNames[i] };
        return t;
    }

    /// <summary>
    /// The model: its Animator (layers by name; states switched by the rider's triggers, the
    /// riding clip carrying RiderAnim's events), mesh with cloth and materials, bones, camera
    /// orbit target, spray can, eyes, hurtbox, trails, effects and the audio sources.
    /// </summary>
    static void Model(WRider rider, string name)
    {
        RiderAnimController a = rider.anim;
        GameObject model = Make.Obj("model", rider.transform);
        a.parent = model.transform;
        a.model = model.AddComponent<Animator>();
        a.jumpLandTime = 0.5f;
        a.jumpLandTransitionSpeed = 20f;
        a.airTransitionTime = 0.2f;
        a.wheelMatNum = 1;
        a.wheelRadius = 0.3f;
        // Wheel blur is given as a low and high speed pair, 20 to 60.
        a.wheelBlurThreshold = new Vector2(20f, 60f);
        // The states and layers go onto the model's Animator before RiderAnim is attached beside
        // it.
        Clips(a.model);
        model.AddComponent<RiderAnim>().rider = rider;

        a.mesh = Make.Part<SkinnedMeshRenderer>("mesh", model.transform);
        a.mesh.gameObject.AddComponent<Cloth>();
        // Slot order matters: index 1 "wheels" matches wheelMatNum = 1, and indexes 2 and 3 are
        // the eye materials Eye later receives as matNum.
        string[] mats = { "body", "wheels", "eye L", "eye R" };
        Material[] materials = new Material[mats.Length];
        for (int i = 0; i < mats.Length; i++)
        {
            materials[i] = new Material { name = name + " " + mats[i] };
            // Every material starts with a white _RampAlbedo.
            materials[i].SetColor("_RampAlbedo", Color.white);
        }
        a.mesh.sharedMaterials = materials;

        a.spine = Make.Obj("spine", model.transform, new Vector3(0f, 4f, 0f)).transform;
        // The spine is 4 up and the head bone is 2 above it, so the head sits 6 above the model
        // origin, just under the orbit target at 5 plus the head height.
        Transform head = Make.Obj("headBone", a.spine, new Vector3(0f, 2f, 0f)).transform;
        a.orbitTarget = Make.Obj("orbitTarget", model.transform, new Vector3(0f, 5f, 0f));
        Transform handL = Make.Obj("handL", a.spine, new Vector3(-1.2f, 0f, 0.5f)).transform;
        Transform handR = Make.Obj("handR", a.spine, new Vector3(1.2f, 0f, 0.5f)).transform;
        // Four grab points: both hands hang off the spine, both knees off the model.
        a.grabPoints = new[] { handL, handR, Make.Obj("kneeL", model.transform, new Vector3(-0.6f, 1.5f, 0.4f)).transform, Make.Obj("kneeR", model.transform, new Vector3(0.6f, 1.5f, 0.4f)).transform };
        a.sprayCan = Make.Part<Animator>("sprayCan", handR);
        a.canPress = Particles("canPress", a.sprayCan.transform, 30f);
        // The can is hidden after its particle child is made. SetLayer includes inactive children,
        // so the can still ends up on the rider layer.
        a.sprayCan.gameObject.SetActive(false);
        // The hitbox shares the body's 3.5 centre but is 7 tall, so it spans 0 to 7, the rider's
        // full height.
        a.hitbox = Capsule("hitbox", model.transform, 3.5f, 1.4f, 7f, true);

        UVEyes eyes = model.AddComponent<UVEyes>();
        a.uveyes = eyes;
        eyes.rend = a.mesh;
        eyes.head = head;
        eyes.focus = new Vector2(1f, 0.1f);
        // The left eye uses material 2 at x -0.3, the right eye material 3 at x +0.3.
        eyes.eyes = new[] { Eye(head, 2, -0.3f), Eye(head, 3, 0.3f) };

        RiderEffects fx = a.effects;
        fx.dash = Particles("dashSparks", model.transform, 40f);
        fx.dashable = Particles("dashable", model.transform, 10f);
        fx.grindL = Particles("grindL", model.transform, 60f);
        fx.grindR = Particles("grindR", model.transform, 60f);
        // Grind sparks sit half a unit to each side; their lights are parented to them and follow.
        fx.grindL.transform.localPosition = new Vector3(-0.5f, 0f, 0f);
        fx.grindR.transform.localPosition = new Vector3(0.5f, 0f, 0f);
        fx.grindLightL = Make.Part<Light>("grindLightL", fx.grindL.transform);
        fx.grindLightR = Make.Part<Light>("grindLightR", fx.grindR.transform);
        fx.grindLightL.range = fx.grindLightR.range = 6f;
        fx.dust = Particles("dust", model.transform, 20f);
        fx.speedLines = Particles("speedLines", model.transform, 30f);
        fx.trails = new[] { Trail("trailL", model.transform, -0.5f), Trail("trailR", model.transform, 0.5f) };

        WRiderAudio s = rider.sound;
        s.sources.body = Make.Part<AudioSource>("bodyAudio", model.transform);
        s.sources.body2 = Make.Part<AudioSource>("body2Audio", model.transform);
        s.sources.footL = Make.Part<AudioSource>("footLAudio", model.transform);
        s.sources.footR = Make.Part<AudioSource>("footRAudio", model.transform);
        // The can's source is parented to the hidden can, so it is inactive until the can is
        // shown.
        s.sources.can = Make.Part<AudioSource>("canAudio", a.sprayCan.transform);
        RiderAudioVoice v = s.voice;
        v.source = Make.Part<AudioSource>("voice", head);
        // The second argument is the chance: jump 0.3, trick and tag 0.5, the rest 1.
        v.jump = Voice(name + " hup", 0.3f);
        v.trick = Voice(name + " yeah", 0.5f);
        v.damage = Voice(name + " ouch", 1f);
        v.bigAir = Voice(name + " woo", 1f);
        v.bigCombo = Voice(name + " sick", 1f);
        v.tag = Voice(name + " done", 0.5f);
        v.evade = Voice(name + " nope", 1f);
        v.caught = Voice(name + " hey", 1f);
        v.spotted = Voice(name + " uh oh", 1f);
    }

    /// <summary>
    /// The model's layers and states. The riding loop (0.8 s, a push each 0.4 s) carries the
    /// stride, step sound, dust, dash window and crouch events; the trick states carry the spin
    /// and whoosh sounds. Any-state transitions follow the rider's triggers; when several fire in
    /// one frame the later in this list wins.
    /// </summary>
    static void Clips(Animator m)
    {
        foreach (string layer in new[] { "Action", "FaceAction", "Eyes", "Can", "Spray" })
            m.AddLayer(layer, layer == "Eyes" || layer == "Can" ? 1f : 0f);
        // Triples of (function, time, argument). The second half mirrors the first 0.4 s later:
        // Stride 0 and 1, DashWindow at 0.08 and 0.48, DashEnd at 0.3 and 0.7. Crouch switches to
        // 1 at 0.32 and back to 0 at 0.38.
        m.clip = Clip("Ride", 0.8f, true, "Stride", 0f, -1, "S_Ride_L", 0.02f, 0, "Dust", 0.05f, 0.1f, "DashWindow", 0.08f, 0.25f,
            "DashEnd", 0.3f, 0, "Crouch", 0.32f, 1, "Crouch", 0.38f, 0, "Stride", 0.4f, 1, "S_Ride_R", 0.42f, 0,
            "DashWindow", 0.48f, 0.25f, "DashEnd", 0.7f, 0);
        m.AddState("Ride", m.clip);
        m.AddState("Air", Clip("Air", 1f, true));
        m.AddState("Grab", Clip("Grab", 0.5f, false, "S_Whoosh_1", 0.05f, 0));
        m.AddState("Flip", Clip("Flip", 0.6f, false, "S_Spin", 0f, 0, "S_Whoosh_2", 0.3f, 0));
        m.AddState("Special", Clip("Special", 0.8f, false, "S_Spin", 0f, 0, "S_Whoosh_1", 0.2f, 0, "S_Whoosh_2", 0.5f, 0));
        m.AddState("Grind", Clip("Grind", 1f, true));
        m.AddState("Wallride", Clip("Wallride", 1f, true));
        m.AddState("Down", Clip("Down", 1f, true));
        // Pairs of (trigger, target state), 22 entries making 11 transitions. For example,
        // "Crash/Crash" becomes "Triggers/Crash/Crash" leading to Air. An odd length would make
        // the loop read past the end.
        string[] transitions =
        {
            "Air", "Air", "Crash/Crash", "Air", "Trick/Trick", "Grab", "Trick/360 Trick", "Flip", "Trick/Special", "Special",
            "Grind/Grind", "Grind", "Wallride", "Wallride", "Land", "Ride", "Crash/Knockdown", "Down", "Crash/Land", "Down", "Dead", "Down",
        };
        for (int i = 0; i < transitions.Length; i += 2)
            m.AddTransition("Triggers/" + transitions[i], transitions[i + 1]);
    }

    /// <summary>A blank clip; events as (function, time, argument) triples, the argument int or float.</summary>
    public static AnimationClip Clip(string name, float length, bool loop, params object[] events)
    {
        AnimationClip c = new AnimationClip(name, length, loop);
        // Events must come in whole triples, or events[i + 1] or events[i + 2] runs past the end.
        for (int i = 0; i < events.Length; i += 3)
        {
            // The cast needs a boxed float: a time written as 0.3 (a double) throws
            // InvalidCastException.
            AnimationEvent e = new AnimationEvent { functionName = (string)events[i], time = (float)events[i + 1] };
            // A float argument goes to floatParameter. Anything else is unboxed as int, so an int
            // literal such as -1 works and a double throws.
            if (events[i + 2] is float f)
                e.floatParameter = f;
            else
                e.intParameter = (int)events[i + 2];
            c.AddEvent(e);
        }
        return c;
    }

    static UVEye Eye(Transform head, int material, float x)
    {
        // Material 2 names the centre "eyeL"; any other number names it "eyeR". It sits 0.3 up and
        // 0.6 forward of the head.
        return new UVEye
        {
            matNum = material,
            center = Make.Obj(material == 2 ? "eyeL" : "eyeR", head, new Vector3(x, 0.3f, 0.6f)).transform,
            influence = new Vector2(0.2f, 0.2f),
            range = new Vector2(0.15f, 0.1f),
            lookParam = "Face/Look",
            blinker = new BlinkControl
            {
                enabled = true, syncNum = 1, parameter = "Face/Blink",
                interval = new Vector2(2f, 5f), shutTime = new Vector2(0.05f, 0.08f), openTime = new Vector2(0.08f, 0.12f),
            },
        };
    }

    static CapsuleCollider Capsule(string name, Transform parent, float y, float radius, float height, bool trigger)
    {
        CapsuleCollider c = Make.Part<CapsuleCollider>(name, parent, new Vector3(0f, y, 0f));
        c.radius = radius;
        c.height = height;
        c.isTrigger = trigger;
        return c;
    }

    static SphereCollider Sphere(string name, Transform parent, float y, float radius)
    {
        SphereCollider s = Make.Part<SphereCollider>(name, parent, new Vector3(0f, y, 0f));
        s.radius = radius;
        // Every sphere made here is a trigger, unlike Capsule, where the caller chooses.
        s.isTrigger = true;
        return s;
    }

    static ParticleSystem Particles(string name, Transform parent, float rate)
    {
        ParticleSystem p = Make.Part<ParticleSystem>(name, parent);
        // EmissionModule is a struct, but it is a handle to the system's emission, so setting the
        // rate through this copy still changes the system.
        ParticleSystem.EmissionModule e = p.emission;
        e.rateOverTimeMultiplier = rate;
        return p;
    }

    static RiderTrail Trail(string name, Transform parent, float x)
    {
        TrailRenderer t = Make.Part<TrailRenderer>(name, parent, new Vector3(x, 0.3f, 0f));
        // Trails are placed 0.3 up and x to the side; the speed and size values are the same for
        // both.
        return new RiderTrail { trail = t, startSpeed = 0.3f, fullSpeed = 1f, length = 0.4f, thickness = 0.5f };
    }

    static RiderAudioVoiceClip Voice(string line, float probability)
    {
        return new RiderAudioVoiceClip { clip = SystemPrefab.Sound(line, 0.6f), probability = probability };
    }

    static void SetLayer(GameObject g, int layer)
    {
        g.layer = layer;
        // The true argument includes inactive objects such as the hidden spray can. The result
        // also contains g itself.
        foreach (Transform t in g.GetComponentsInChildren<Transform>(true))
            t.gameObject.layer = layer;
    }
}
