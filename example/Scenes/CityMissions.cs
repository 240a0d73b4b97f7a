using UnityEngine;

/// <summary>
/// The city's adventure, laid out round where the rider starts (mission1 at (0, 0, 15),
/// facing +z). Missions (name order gives the save keys): mission1 "Warm-up" launches at start, has
/// its intro talk, gates at z 60 and 100, 20 points, unlocks Zinnie. mission2 "Spot Sprint" (30, 0,
/// 15): tag the spots at x 55 and 75 within 40 s. mission3 "Air Show" (-30, 0, 15): 20 points and
/// Warm-up cleared, a 250 point combo within 30 s, unlocks Jae. mission4 "Grate Leap" (0, 0, -15):
/// jump through the gate over the first grate; landing or damage fails. mission5, the boss "Tin
/// Titan" (0, 0, 40): 60 points and Air Show cleared, its theme, the titan at z 220 with weak spots at
/// z 70, 90 and 150 (on the rail); clearing it calls the ending. mission6 "Paint Job" (-9, 0, 21),
/// by the van: any one of the van, sprayed, or the gate ahead at z 50. mission7 "High Score" (20,
/// 0, -5), behind on the right: 100 points, counted on landing. Also the free spot (-15, 0, 15), the
/// jump hint (z 30), Kite's talk on the rail (z 130; character, speaker, camera shot) and, up and
/// right, the switch point (28, 0, 41) with its exit at (28, 0, 70). Spots here are plain ones for
/// the missions; the rhythm bar that tags them is the graffiti's. All but the hint appear in
/// adventure only (WModeTogglable).
/// </summary>
public static class CityMissions
{
    static Transform root;

    public static void Build()
    {
        Transform canvas = Make.Part<Canvas>("cityCanvas").transform;
        root = null;
        WNetriumTutorialHint hint = Trigger<WNetriumTutorialHint>("hintJump", new Vector3(0f, 3f, 30f), "Hint");
        hint.tutorialText = Make.Label("tutorialText", canvas);
        hint.text = "Press Space to jump, and X in the air for a trick.";
        hint.hintSound = SystemPrefab.Sound("hint", 0.5f);
        hint.audioSource = hint.gameObject.AddComponent<AudioSource>();
        root = Make.Obj("adventureOnly").transform;
        root.gameObject.AddComponent<WModeTogglable>().appearIn = new[] { WGame.WGameMode.adventure };

        WNetriumMission m1 = Mission<WNetriumMission>("mission1", new Vector3(0f, 0f, 15f), "Warm-up",
            "Ride through both gates ahead.", 0, 20);
        m1.launchAtStart = true;
        m1.onClear = "ul_zinnie";
        m1.dialogue = Make.Part<WDialogueSequence>("warmUpTalk", m1.transform);
        m1.dialogue.dialogue = new[] { StoryScenes.Line("Kite", "Welcome back, Nat.\n\nRide through the two gates ahead to warm up.") };
        Objective(m1, new Vector3(0f, 3f, 60f), new Vector3(16f, 6f, 4f));
        Objective(m1, new Vector3(0f, 3f, 100f), new Vector3(16f, 6f, 4f));

        WNetriumMission m2 = Mission<WNetriumMission>("mission2", new Vector3(30f, 0f, 15f), "Spot Sprint",
            "Tag both spots to the east within 40 seconds.", 0, 20);
        m2.failIf.timeLimit = 40f;
        m2.spots.Add(Spot("spotA", new Vector3(55f, 0f, 15f)));
        m2.spots.Add(Spot("spotB", new Vector3(75f, 0f, 15f)));

        WNetriumMission m3 = Mission<WNetriumMission>("mission3", new Vector3(-30f, 0f, 15f), "Air Show",
            "Pull a 250 point combo within 30 seconds.", 20, 30);
        m3.require = new[] { m1 };
        m3.winIf.comboThreshold = 250;
        m3.failIf.timeLimit = 30f;
        m3.onClear = "ul_jae";

        WNetriumMission m4 = Mission<WNetriumMission>("mission4", new Vector3(0f, 0f, -15f), "Grate Leap",
            "Jump through the gate over the first grate. Don't land first, don't get hurt.", 0, 30);
        m4.failIf.landed = true;
        m4.failIf.wasDamaged = true;
        Objective(m4, new Vector3(0f, 3f, -36f), new Vector3(40f, 4f, 6f));

        WNetriumBoss boss = Mission<WNetriumBoss>("mission5", new Vector3(0f, 0f, 40f), "Tin Titan",
            "Tag the Tin Titan's three weak spots!", 60, 0);
        boss.require = new[] { m3 };
        boss.onClear = "ending";
        boss.theme = new WSong { clip = Make.Clip("Tin Titan Theme", 150f), title = "Tin Titan Theme", artist = "The Rail Kids", volume = 1f };
        boss.boss = Make.Obj("tinTitan", root, new Vector3(0f, 0f, 220f));
        boss.boss.AddComponent<MeshRenderer>();
        foreach (float z in new[] { 70f, 90f, 150f })
            Objective(boss, new Vector3(0f, 3f, z), new Vector3(16f, 6f, 4f)).transform.SetParent(boss.boss.transform);

        WNetriumMission m6 = Mission<WNetriumMission>("mission6", new Vector3(-9f, 0f, 21f), "Paint Job",
            "Paint the van, or ride through the gate ahead.", 0, 20);
        m6.any = true;
        Objective(m6, new Vector3(-9f, 3f, 50f), new Vector3(16f, 6f, 4f));
        m6.sprayables.Add(GameObject.Find("van_paint").GetComponent<WSprayable>());

        WNetriumMission m7 = Mission<WNetriumMission>("mission7", new Vector3(20f, 0f, -5f), "High Score",
            "Score 100 points.", 0, 20);
        m7.winIf.scoreThreshold = 100;

        Spot("spotFree", new Vector3(-15f, 0f, 15f));

        // Kite, who appears for the talk, with a speaking mouth layer and a camera shot.
        GameObject kite = Make.Obj("Kite", root);
        Animator face = kite.AddComponent<Animator>();
        face.AddLayer("Speech", 0f);
        WSpeechAnim speech = kite.AddComponent<WSpeechAnim>();
        speech.anim = face;
        speech.speechLayer = 1;
        speech.speechStates = new[] { "A", "E", "O" };
        speech.updateRate = 0.1f;
        WDialogueCharacter character = new WDialogueCharacter
        {
            gameObject = kite, anim = face, IK = kite.AddComponent<WDialogueIK>(), action = "Wave",
            transform = new WDialogueTransform { posAndRot = Make.Obj("kiteMark", root, new Vector3(8f, 0f, 140f)).transform },
        };
        kite.SetActive(false);
        WDialogueSequence talk = Trigger<WDialogueSequence>("kiteTalk", new Vector3(0f, 3f, 130f), "Dialogue");
        talk.dialogue = new[]
        {
            StoryScenes.Line("Kite", "Hey! Over here.\n\nThe Tin Titan covers every wall we paint. Clear enough missions and we take it down.", "",
                Make.Part<Camera>("kiteShot", root, new Vector3(0f, 8f, 120f)), new[] { character }, new[] { speech }),
        };

        WNetriumSwitchPoint sw = Trigger<WNetriumSwitchPoint>("switchPoint", new Vector3(28f, 3f, 41f), "Switch Point");
        sw.exitPoint = Make.Part<WNetriumStartPoint>("switchExit", root, new Vector3(28f, 0f, 70f));
        sw.exitPoint.anim = sw.exitPoint.gameObject.AddComponent<Animator>();
    }

    static T Mission<T>(string name, Vector3 position, string title, string text, int price, int clearPoints) where T : WNetriumMission
    {
        // On the ground, where launches and retries put the rider; its box reaches 6 up.
        T m = Trigger<T>(name, position, "Mission");
        m.GetComponent<BoxCollider>().center = Vector3.up * 3f;
        m.startTrigger = m.GetComponent<Collider>();
        m.marker = Make.Obj("marker", m.transform);
        m.title = title;
        m.flavourText = text;
        m.price = price;
        m.clearPoints = clearPoints;
        return m;
    }

    static WObjectiveTrigger Objective(WNetriumMission m, Vector3 position, Vector3 size)
    {
        WObjectiveTrigger o = Trigger<WObjectiveTrigger>(m.name + "Gate", position, "Objective");
        o.GetComponent<BoxCollider>().size = size;
        o.trigger = o.GetComponent<Collider>();
        o.marker = Make.Obj("marker", o.transform);
        o.sound = o.gameObject.AddComponent<AudioSource>();
        o.sound.clip = Make.Clip("gate", 0.5f);
        m.triggers.Add(o);
        return o;
    }

    /// <summary>A trigger box (8 x 6 x 8 unless resized) with its tag, holding a T.</summary>
    static T Trigger<T>(string name, Vector3 position, string tag) where T : Component
    {
        GameObject go = Make.Obj(name, root, position);
        go.tag = tag;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(8f, 6f, 8f);
        box.isTrigger = true;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A graffiti spot on a wall facing west, tagged from its foot facing east; three one-second
    /// segments with one press each, marked by its mission.
    /// </summary>
    static WGraffitiSpot Spot(string name, Vector3 position)
    {
        float[] segment = { 1f, 0.2f, 0.8f };
        WGraffitiSpot s = GraffitiParts.Spot(name, position + Vector3.up * 6f, segment, segment, segment);
        s.transform.SetParent(root);
        s.markManually = true;
        s.stages = Riders.Prefab(0).handling.tagging.stages;
        return s;
    }
}
