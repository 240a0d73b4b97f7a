using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The city's life and enemies, left of the start (away from the rail, wall, ramp and grates).
/// Riding left (z about 20): a pedestrian pressing a vending machine button at x -50, a walker
/// crossing back and forth at x -80, a mook at (-150, 40). Riding left and up (the diagonal through
/// (-100, 100)): a police car at (-150, 150). Riding left and down (the diagonal through
/// (-100, -80)): a turret with a homing shooter at (-160, -110). Riding right: a prop at x 40.
/// Behind the wall a crowd at (100, 100); right behind, a bus driving its spline loop round
/// x 100..200, z -100..-200; the sun; a challenge-only banner and a mobile-only sign.
/// </summary>
public static class CityLife
{
    static GameObject bystander, bullet, impact, flash;

    public static void Build()
    {
        int rider = LayerMask.GetMask("Rider");

        WPedestrian presser = Pedestrian("pedPresser", new Vector3(-50f, 0f, 21f));
        presser.anim.type = WPedAnim.WPedType.armsCrossed;
        Transform vending = Make.Obj("vendingMachine", null, new Vector3(-50f, 0f, 27f)).transform;
        vending.gameObject.AddComponent<MeshRenderer>();
        Limb(presser, Make.Obj("button", vending, new Vector3(1f, 4f, -1f)).transform);
        WPedestrian walker = Pedestrian("pedWalker", new Vector3(-80f, 0f, 50f));
        walker.path = new[] { Make.Obj("walk0", null, new Vector3(-80f, 0f, 50f)).transform, Make.Obj("walk1", null, new Vector3(-80f, 0f, -10f)).transform };
        walker.properties.backAndForth = true;

        Mook(new Vector3(-150f, 0f, 40f));
        PoliceCar(new Vector3(-150f, 0f, 150f));
        Turret(new Vector3(-160f, 0f, -110f), rider);

        GameObject prop = Make.Obj("prop", null, new Vector3(40f, 0f, 20f));
        prop.tag = "Prop";
        BoxCollider bin = prop.AddComponent<BoxCollider>();
        bin.center = new Vector3(0f, 2f, 0f);
        bin.size = new Vector3(4f, 4f, 30f);
        prop.AddComponent<WProp>();

        // The crowd box stands on its side (local y is world z): copies spread over 40 by 30.
        WNetriumCrowd crowd = Make.Part<WNetriumCrowd>("crowd", null, new Vector3(100f, 0f, 100f));
        crowd.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        crowd.volume = crowd.gameObject.AddComponent<BoxCollider>();
        crowd.volume.size = new Vector3(40f, 30f, 1f);
        crowd.volume.isTrigger = true;
        crowd.copies = 4;
        if (bystander == null)
            bystander = PlayerLoop.Prefab(Pedestrian("Bystander", Vector3.zero).gameObject);
        crowd.models = new[] { bystander.GetComponent<WPedestrian>() };

        Bus(rider);

        Make.Part<Light>("sun", null, new Vector3(0f, 300f, 0f)).gameObject.AddComponent<WSun>().transform.rotation = Quaternion.Euler(50f, 30f, 0f);
        Make.Part<WModeTogglable>("challengeBanner", null, new Vector3(-20f, 10f, 0f)).appearIn = new[] { WGame.WGameMode.challenge };
        Make.Part<IfPlatform>("mobileSign", null, new Vector3(20f, 10f, 0f)).platforms = new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };
    }

    /// <summary>A standing pedestrian: a trigger capsule to sense riders, its model, voice and ground mask.</summary>
    static WPedestrian Pedestrian(string name, Vector3 position)
    {
        WPedestrian p = Make.Part<WPedestrian>(name, null, position);
        WPedProperties pp = p.properties;
        pp.walkSpeed = 10f;
        pp.dodgeSpeed = 12f;
        pp.collider = Capsule(p.transform, 4f, true);
        pp.collideWith = LayerMask.GetMask("Default", "Ground");
        pp.audio = p.gameObject.AddComponent<AudioSource>();
        pp.voice = SystemPrefab.Sound("whoa", 0.5f);
        p.anim.model = Make.Part<Animator>("model", p.transform);
        p.anim.age = 0.3f;
        return p;
    }

    /// <summary>The pedestrian's face (one eye) and right hand reaching for the target, looked at.</summary>
    static void Limb(WPedestrian p, Transform target)
    {
        GameObject model = p.anim.model.gameObject;
        UVEyes eyes = model.AddComponent<UVEyes>();
        eyes.rend = Make.Part<SkinnedMeshRenderer>("face", model.transform);
        eyes.rend.sharedMaterials = new[] { new Material { name = "eye" } };
        eyes.head = Make.Obj("head", model.transform, new Vector3(0f, 6f, 0f)).transform;
        eyes.focus = new Vector2(1f, 0.1f);
        eyes.eyes = new[] { new UVEye { center = Make.Obj("eye", eyes.head, new Vector3(0f, 0.3f, 0.6f)).transform, influence = Vector2.one * 0.2f, range = new Vector2(0.15f, 0.1f), lookParam = "Look", blinker = new BlinkControl() } };
        WIKLimb limb = model.AddComponent<WIKLimb>();
        limb.eyes = eyes;
        limb.anim = p.anim.model;
        limb.limb = new WIKDriver { enabled = true, target = target, limb = AvatarIKGoal.RightHand, strength = new Vector2(1f, 0.2f) };
    }

    /// <summary>A mook: body capsule, sight sphere, an agent slower than a free rider, 5 s of running, 2.5 s of rest.</summary>
    static void Mook(Vector3 position)
    {
        WMook m = Make.Part<WMook>("mook", null, position);
        m.nav = m.gameObject.AddComponent<NavMeshAgent>();
        m.nav.speed = 20f;
        m.nav.acceleration = 40f;
        m.nav.angularSpeed = 360f;
        m.col = Capsule(m.transform, 1.2f, false);
        SphereCollider sight = m.gameObject.AddComponent<SphereCollider>();
        sight.isTrigger = true;
        sight.radius = 35f;
        m.sight = sight;
        m.mouth = m.gameObject.AddComponent<AudioSource>();
        m.yells = new WSoundEffect { clips = new[] { Make.Clip("oi", 0.6f), Make.Clip("get him", 0.8f) } };
        m.recoveryMul = 4f;
        m.anim = Make.Part<Animator>("model", m.transform);
        m.anim.clip = Riders.Clip("Run", 0.6f, true, "S_Step1", 0f, 0, "S_Step2", 0.3f, 0);
        WMookAnim ma = m.anim.gameObject.AddComponent<WMookAnim>();
        ma.mook = m;
        ma.audioSource = m.mouth;
        ma.step1 = SystemPrefab.Sound("step", 0.2f);
        ma.step2 = ma.step1;
    }

    /// <summary>
    /// The police car: a vehicle body on four wheels with a kinematic body, the agent that drives
    /// it a unit ahead, the agent running ahead to the rider, a sight sphere, the hazard box and the
    /// sprayable shell.
    /// </summary>
    static void PoliceCar(Vector3 position)
    {
        WVehicle car = Vehicle<WVehicle>("policeCar", position, 0);
        WKeisatsuCar k = car.gameObject.AddComponent<WKeisatsuCar>();
        k.car = car;
        k.speed = 26f;
        k.steering = 1f;
        k.nav = car.gameObject.AddComponent<NavMeshAgent>();
        k.nav.acceleration = 30f;
        k.nav.angularSpeed = 180f;
        k.nav.autoBraking = false;
        k.secondaryNav = Make.Part<NavMeshAgent>("policeScout", car.transform);
        k.secondaryNav.speed = 40f;
        k.secondaryNav.acceleration = 60f;
        SphereCollider sight = Make.Part<SphereCollider>("policeSight", car.transform);
        sight.isTrigger = true;
        sight.radius = 50f;
        WSprayable s = Make.Part<WSprayable>("policeShell", car.transform);
        s.gameObject.tag = "Sprayable";
        BoxCollider shell = s.gameObject.AddComponent<BoxCollider>();
        shell.isTrigger = true;
        shell.center = new Vector3(0f, 3f, 0f);
        shell.size = new Vector3(12f, 8f, 24f);
        s.colliders = new Collider[] { shell };
        s.mesh = car.properties.body.GetComponent<MeshRenderer>();
        s.sprayTime = 2f;
        s.sprayColour = Color.white;
        k.sprayable = s;
    }

    /// <summary>A vehicle: body, capsule, hazard box, engine and four wheels, the front two steering.</summary>
    static T Vehicle<T>(string name, Vector3 position, int brakeAt) where T : WVehicle
    {
        GameObject go = Make.Obj(name, null, position);
        go.AddComponent<Rigidbody>().isKinematic = true;
        T car = go.AddComponent<T>();
        WPVehProperties p = car.properties;
        p.speed = 1f;
        p.brakeAt = brakeAt;
        p.body = Make.Part<MeshRenderer>("body", go.transform).transform;
        p.body.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = name + " paint" } };
        p.capsule = Make.Part<CapsuleCollider>("chassis", go.transform);
        p.capsule.center = new Vector3(0f, 3f, 0f);
        p.capsule.radius = 3.5f;
        p.capsule.height = 18f;
        p.capsule.direction = 2;
        BoxCollider hazard = Make.Part<BoxCollider>("hazard", go.transform);
        hazard.isTrigger = true;
        hazard.center = new Vector3(0f, 3f, 0f);
        hazard.size = new Vector3(8f, 6f, 20f);
        p.hazardCollider = hazard;
        p.engine = go.AddComponent<AudioSource>();
        p.engine.clip = Make.Clip("engine", 2f);
        p.engine.loop = true;
        p.enginePitch = 1.5f;
        p.wheels = new Transform[4];
        p.wheelCols = new WheelCollider[4];
        p.steerable = new[] { true, true, false, false };
        for (int i = 0; i < 4; i++)
        {
            Vector3 at = new Vector3(i % 2 == 0 ? -3f : 3f, 1.5f, i < 2 ? 6f : -6f);
            p.wheels[i] = Make.Obj("wheel" + i, go.transform, at).transform;
            p.wheelCols[i] = Make.Part<WheelCollider>("wheelCol" + i, go.transform, at);
            p.wheelCols[i].radius = 1.5f;
        }
        return car;
    }

    /// <summary>
    /// The bus: a pathed vehicle whose clip drives it round a loop of spline points (the editor's
    /// spline tool bakes the points' handles into the clip's position curves), braking for riders.
    /// </summary>
    static void Bus(int rider)
    {
        Vector3[] corners = { new Vector3(100f, 0f, -100f), new Vector3(200f, 0f, -100f), new Vector3(200f, 0f, -200f), new Vector3(100f, 0f, -200f) };
        Transform route = Make.Obj("busRoute").transform;
        WSplinePoint[] points = new WSplinePoint[4];
        for (int i = 0; i < 4; i++)
        {
            points[i] = new WSplinePoint(Make.Obj("point" + i, route, corners[i]).transform);
            points[i].Make(corners[(i + 1) % 4] - corners[(i + 3) % 4], 30f);
        }
        AnimationCurve x = new AnimationCurve(), z = new AnimationCurve();
        const int steps = 10;
        const float leg = 5f;
        for (int i = 0; i <= 4 * steps; i++)
        {
            WSplineTransform s = Sample(points[i / steps % 4], points[(i / steps + 1) % 4], (i % steps) / (float)steps, leg);
            x.AddKey(new Keyframe(i * leg / steps, s.point.x, s.tangent.x, s.tangent.x));
            z.AddKey(new Keyframe(i * leg / steps, s.point.z, s.tangent.z, s.tangent.z));
        }
        WVehicle bus = Vehicle<WPathedVehicle>("bus", corners[0], rider);
        Animator anim = bus.gameObject.AddComponent<Animator>();
        anim.clip = Riders.Clip("Route", 4 * leg, true);
        anim.clip.SetCurve("", typeof(Transform), "localPosition.x", x);
        anim.clip.SetCurve("", typeof(Transform), "localPosition.z", z);
        anim.AddState("Route", anim.clip, "Speed");
    }

    /// <summary>The cubic through a point, its forward handle, the next point's back handle and that point, at t of a leg of seconds.</summary>
    static WSplineTransform Sample(WSplinePoint a, WSplinePoint b, float t, float seconds)
    {
        Vector3 p0 = a.point.position, p1 = a.lerpPointB.position, p2 = b.lerpPointA.position, p3 = b.point.position;
        float u = 1f - t;
        Vector3 point = u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        Vector3 tangent = 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
        return new WSplineTransform(point, tangent / seconds);
    }

    /// <summary>
    /// A turret (layer Ignore Raycast, a kinematic body) whose eye tracks a rider in its sight and
    /// carries the shooter: half a second of charge, a muzzle flash and a homing bullet from the
    /// pool, a second's cooldown.
    /// </summary>
    static void Turret(Vector3 position, int rider)
    {
        WTurretCam t = Make.Part<WTurretCam>("turret", null, position);
        t.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        t.gameObject.AddComponent<MeshRenderer>();
        t.see = rider;
        t.trackingPower = 5f;
        WShooter s = Make.Part<WShooter>("turretEye", t.transform, new Vector3(0f, 6f, 0f));
        t.eye = s.transform;
        SphereCollider sight = s.gameObject.AddComponent<SphereCollider>();
        sight.isTrigger = true;
        sight.radius = 60f;
        t.detectionField = s.sight = sight;
        t.gameObject.layer = s.gameObject.layer = 2;
        s.see = rider;
        s.speed = 80f;
        s.range = 120f;
        s.cooldown = 1f;
        s.properties.chargeTime = 0.5f;
        WShooterHoming homing = s.gameObject.AddComponent<WShooterHoming>();
        homing.attachedTo = s;
        homing.homingPower = 4f;
        s.attachments.homing = homing;
        if (bullet == null)
        {
            flash = Effect("MuzzleFlash", 0.2f);
            impact = Effect("Impact", 0.5f);
            GameObject b = Make.Obj("Bullet");
            b.tag = "Hazard";
            WProjectile p = b.AddComponent<WProjectile>();
            p.rigidBody = b.AddComponent<Rigidbody>();
            p.rigidBody.useGravity = false;
            SphereCollider c = b.AddComponent<SphereCollider>();
            c.isTrigger = true;
            p.physical = c;
            p.impact = impact.GetComponent<WEffect>();
            p.speed = 60f;
            p.range = 100f;
            p.properties.collideWith = LayerMask.GetMask("Default", "Rider", "Ground");
            p.properties.stayAfterExploding = 0.2f;
            bullet = PlayerLoop.Prefab(b);
        }
        s.flash = flash.GetComponent<WEffect>();
        s.projectile = bullet.GetComponent<WProjectile>();
    }

    static GameObject Effect(string name, float seconds)
    {
        WEffect e = Make.Part<WEffect>(name);
        e.duration = seconds;
        e.gameObject.AddComponent<ParticleSystem>();
        e.gameObject.AddComponent<AudioSource>().clip = Make.Clip(name.ToLower(), seconds);
        return PlayerLoop.Prefab(e.gameObject);
    }

    static CapsuleCollider Capsule(Transform parent, float radius, bool trigger)
    {
        CapsuleCollider c = parent.gameObject.AddComponent<CapsuleCollider>();
        c.center = new Vector3(0f, 3.5f, 0f);
        c.radius = radius;
        c.height = 7f;
        c.isTrigger = trigger;
        return c;
    }
}
