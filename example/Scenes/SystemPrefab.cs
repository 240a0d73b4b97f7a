using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The system prefab (WGame.systemPrefab) that a level start puts at the start point: WNetriumSystem
/// with its cameras, rider input and the nine touch buttons, the physics audio banks, the graffiti
/// rhythm bar, the HUD, scoring, universal tricks, the leaves effect, the pause, time up and game
/// over menus, its animator and the adventure, challenge and race children. Also the project's
/// named layers, which Unity keeps in the tag manager.
/// </summary>
public static class SystemPrefab
{
    public const int RiderLayer = 8, GroundLayer = 9, RailLayer = 10;
    static WNetriumSystem prefab;

    public static void Layers()
    {
        LayerMask.SetLayerName(RiderLayer, "Rider");
        LayerMask.SetLayerName(GroundLayer, "Ground");
        LayerMask.SetLayerName(RailLayer, "Grindable");
    }

    public static WNetriumSystem Prefab()
    {
        if (prefab == null)
            PlayerLoop.Build(Build);
        return prefab;
    }

    static void Build()
    {
        Layers();
        GameObject root = Make.Obj("System");
        WNetriumSystem system = root.AddComponent<WNetriumSystem>();
        system.time = 120f;
        system.fogColour = new Color(0.6f, 0.7f, 0.8f, 1f);
        system.outlineColour = Color.black;
        system.anim.anim = root.AddComponent<Animator>();

        // Cameras: the rider camera orbits 24 units (6 m) out, 15 degrees down.
        GameObject camera = Make.Obj("riderCam", root.transform, new Vector3(0f, 8f, -24f));
        camera.tag = "MainCamera";
        WNetriumSystemCameras cams = system.cameras;
        cams.trailRef = camera.AddComponent<Camera>();
        cams.riderCam = camera.AddComponent<WCam>();
        cams.riderCam.orbit.distance = 24f;
        cams.riderCam.orbit.degrees = new Vector3(15f, 0f, 0f);
        cams.eyeTarget = Make.Obj("eyeTarget", camera.transform).transform;
        cams.trailCam = Make.Part<Camera>("trailCam", root.transform);

        GameObject es = Make.Obj("EventSystem", root.transform);
        EventSystem eventSystem = es.AddComponent<EventSystem>();
        es.AddComponent<StandaloneInputModule>();
        Transform canvas = Make.Part<Canvas>("Canvas", root.transform).transform;

        // The nine on-screen buttons, bottom left the arrows, bottom right the actions.
        WNetriumSystemTouchInput t = system.touchInput;
        Transform touch = Make.Part<RectTransform>("touch", canvas).transform;
        t.left = Touch("t_left", touch, -860, -400);
        t.right = Touch("t_right", touch, -660, -400);
        t.up = Touch("t_up", touch, -760, -300);
        t.down = Touch("t_down", touch, -760, -500);
        t.jump = Touch("t_jump", touch, 860, -450);
        t.dash = Touch("t_dash", touch, 740, -350);
        t.turn = Touch("t_turn", touch, 620, -450);
        t.tag = Touch("t_tag", touch, 860, -250);
        t.pause = Touch("t_pause", touch, 860, 480);
        // Dash shares its key with tagPress (RiderInput), so the dash button is the tagPress touch.
        system.input.t_tagPress = t.dash;
        touch.gameObject.AddComponent<IfPlatform>().platforms = new[] { RuntimePlatform.Android };

        // Physics audio: sound banks by id (WRiderAudio's s_ and l_ numbers), one sound per surface
        // material (concrete, metal); its sources are the rider's.
        WRiderAudio physics = Make.Part<WRiderAudio>("physicsAudio", root.transform);
        system.sound.physics = physics;
        string[] sfx = { "step", "ride", "dash", "jump", "land", "spin", "bonk", "thud", "whoosh 1", "whoosh 2" };
        physics.sfx = new WSoundBank[sfx.Length];
        for (int i = 0; i < sfx.Length; i++)
            physics.sfx[i] = new WSoundBank { name = sfx[i], sounds = new[] { Sound(sfx[i] + " concrete", 0.3f), Sound(sfx[i] + " metal", 0.3f) } };
        physics.loops = new[]
        {
            Loops("grind", "concrete", "metal", "electric"), Loops("wallride", "concrete"),
            Loops("brake", "concrete"), Loops("stairs", "concrete"),
        };

        system.graffiti = Graffiti(canvas);
        system.HUD = HUD(canvas);

        // Points and seconds: a combo adds 0 s at 0 points up to 10 s at 5000 points.
        WNetriumPointValues p = system.scoring.pointValues;
        p.airTrick1 = 250;
        p.airTrick2 = 500;
        p.airTrick3 = 1000;
        p.grind = 300;
        p.wallride = 300;
        p.tag = 500;
        p.throwup = 1000;
        p.piece = 2000;
        p.tag2 = 250;
        p.throwup2 = 500;
        p.piece2 = 1000;
        p.unfinishedSpotPenalty = 100;
        p.mission = 1000;
        p.healthBonus = 10;
        WNetriumTimeValues tb = system.scoring.timeBonuses;
        tb.combo = new Vector3(0f, 10f, 5000f);
        tb.graffiti = new Vector3(2f, 4f, 10f);

        // Universal tricks by index (utr_wallride 0, utr_180 1); the 180 shows its prefix only
        // ("180 to Fakie", "Half-Cab").
        system.universalTricks = new[] { new WRiderTrick { name = "Wallride" }, new WRiderTrick { name = "" } };

        // Effects by index (fx_leaves 0).
        GameObject leaves = Make.Obj("Leaves");
        leaves.AddComponent<ParticleSystem>();
        system.effects = new[] { PlayerLoop.Prefab(leaves) };

        // Menus.
        WNetriumSystemUI ui = system.ui;
        ui.pauseBG = Menu("pauseBG", canvas, eventSystem);
        ui.pauseBG.isMenu = false;
        ui.pauseBG.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
        ui.pauseMenu = Menu("pause", canvas, eventSystem, system, "pause_continue", "pause_retry", "pause_menu", "pause_quit");
        ui.timeUp = Menu("timeUp", canvas, eventSystem, system, "timeo_retry", "timeo_menu");
        ui.gameOver = Menu("gameOver", canvas, eventSystem, system, "gameo_retry", "gameo_menu");
        Make.Label("pauseTitle", ui.pauseMenu.transform, "Paused");
        Make.Label("timeUpTitle", ui.timeUp.transform, "Time up!");
        Make.Label("gameOverTitle", ui.gameOver.transform, "Game over");

        // The modes' objects: Init keeps the one the game mode needs.
        system.adventure = AdventureParts.Build(system, canvas, eventSystem);
        system.challenge = ChallengeParts.Challenge(system, root.transform);
        system.challenge.system = system;
        system.race = Make.Part<WNetriumRace>("race", root.transform);
        system.race.system = system;
        RaceParts.Race(system.race, camera.transform, eventSystem);

        PlayerLoop.Prefab(root);
        prefab = system;
    }

    static WTouchButton Touch(string name, Transform parent, float x, float y)
    {
        RectTransform rt = Make.Part<RectTransform>(name, parent);
        rt.anchoredPosition = new Vector2(x, y);
        rt.gameObject.AddComponent<Image>();
        WTouchButton b = rt.gameObject.AddComponent<WTouchButton>();
        b.rectTransform = rt;
        return b;
    }

    public static WSoundEffect Sound(string name, float length)
    {
        return new WSoundEffect { clips = new[] { Make.Clip(name, length) } };
    }

    static WLoopableBank Loops(string name, params string[] materials)
    {
        WLoopable[] loops = new WLoopable[materials.Length];
        for (int i = 0; i < loops.Length; i++)
            loops[i] = new WLoopable { intro = Sound(name + " in " + materials[i], 0.2f), loop = Sound(name + " " + materials[i], 1f) };
        return new WLoopableBank { name = name, loops = loops };
    }

    public static WMenu Menu(string name, Transform parent, EventSystem es, WNetriumSystem system = null, params string[] calls)
    {
        WMenu menu = Make.Part<WMenu>(name, parent);
        menu.eventSystem = es;
        foreach (string call in calls)
        {
            Button b = Make.Button(call, menu.transform, system, "Call", call);
            if (menu.firstSelected == null)
                menu.firstSelected = b.gameObject;
        }
        menu.gameObject.SetActive(false);
        return menu;
    }

    /// <summary>
    /// The rhythm bar: three segments of 100 pixels stacked upward, a cursor and the press
    /// templates (plain and repress); the spots bring their own patterns.
    /// </summary>
    static WGraffiti Graffiti(Transform canvas)
    {
        WGraffiti g = Make.Part<WGraffiti>("graffiti", canvas);
        g.anim.bar = g.gameObject.AddComponent<Animator>();
        g.anim.pressEffect = Make.Part<ParticleSystem>("pressEffect", g.transform);
        g.anim.perfectEffect = Make.Part<ParticleSystem>("perfectEffect", g.transform);
        g.anim.armLength = 2f;
        g.sound.bar = Make.Part<AudioSource>("barAudio", g.transform);
        g.sound.spray = new WLoopable { intro = Sound("spray in", 0.2f), loop = Sound("spray", 1f) };
        g.sound.shake = new WLoopable { intro = Sound("shake in", 0.2f), loop = Sound("shake", 0.5f) };
        g.sound.levelDone = Sound("level done", 0.5f);
        g.sound.barDone = Sound("bar done", 1f);
        GraffitiRhythmBar bar = g.bar;
        Transform t = Make.Part<RectTransform>("bar", g.transform).transform;
        bar.segments = new GraffitiRhythmSegment[3];
        for (int i = 0; i < 3; i++)
        {
            RectTransform start = Make.Part<RectTransform>("segment" + i, t);
            start.anchoredPosition = new Vector2(0f, 100f * i);
            RectTransform end = Make.Part<RectTransform>("segmentEnd" + i, t);
            end.anchoredPosition = new Vector2(0f, 100f * i + 100f);
            bar.segments[i] = new GraffitiRhythmSegment { start = start, end = end, time = 1f };
        }
        bar.cursor = Make.Part<Image>("cursor", t).rectTransform;
        bar.pressTemplates = new[] { Make.Part<Image>("press", t).rectTransform, Make.Part<Image>("repress", t).rectTransform };
        GraffitiParts.Bar(g);
        return g;
    }

    /// <summary>
    /// The HUD: life bar, the voltage (dash) and energy bars with the speedometre, score and added
    /// score, time and added time, and the trick name, each group under its own element.
    /// </summary>
    static WRiderHUD HUD(Transform canvas)
    {
        WRiderHUD hud = Make.Part<WRiderHUD>("HUD", canvas);
        hud.parent = hud.gameObject;
        hud.anim.controller = hud.gameObject.AddComponent<Animator>();
        hud.anim.mission = Make.Part<Animator>("missionAnim", hud.transform);
        hud.sound.source = Make.Part<AudioSource>("hudAudio", hud.transform);
        hud.sound.sounds = new[] { Sound("points", 0.3f), Sound("time", 0.3f) };
        WRiderHUDElements e = hud.elements;
        e.lifeBar = Make.Obj("life", hud.transform);
        e.sveGauge = Make.Obj("gauge", hud.transform);
        e.scoreCounter = Make.Obj("scoreCounter", hud.transform);
        e.timeCounter = Make.Obj("timeCounter", hud.transform);
        e.trickText = Make.Obj("trickText", hud.transform);
        hud.lifeBG = Make.Part<Image>("lifeBG", e.lifeBar.transform);
        hud.lifeBar = Make.Part<Image>("lifeBar", e.lifeBar.transform);
        hud.voltageBar = Make.Part<Image>("voltageBar", e.sveGauge.transform);
        hud.energyBar = Make.Part<Image>("energyBar", e.sveGauge.transform);
        hud.speedometre = Make.Label("speedometre", e.sveGauge.transform, "0");
        hud.score = Make.Label("score", e.scoreCounter.transform, "0");
        hud.addedScore = Make.Label("addedScore", e.scoreCounter.transform);
        hud.time = Make.Label("time", e.timeCounter.transform);
        hud.addedTime = Make.Label("addedTime", e.timeCounter.transform);
        hud.trick = Make.Label("trick", e.trickText.transform);
        return hud;
    }
}
