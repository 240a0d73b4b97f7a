using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Race mode's parts: the race child of the system prefab (a 30 s base time, the HUD arrow in front
/// of the rider camera, the elapsed timer, its canvas and pause menu, the results prefab), the race
/// results prefab, and the city's race: four checkpoints (tag "Objective") along the ground, shown
/// in race mode only.
/// </summary>
public static class RaceParts
{
    static GameObject results;

    public static void Race(WNetriumRace race, Transform camera, EventSystem es)
    {
        race.rules.baseTime = 30f;
        WNetriumRaceUI ui = race.ui;
        ui.canvas = Make.Part<Canvas>("raceCanvas", race.transform);
        ui.hudTimer = Make.Label("raceTimer", ui.canvas.transform, "0:00");
        ui.arrow = Make.Obj("arrow", camera, new Vector3(0f, 4f, 12f)).transform;
        ui.pauseMenu = Make.Part<WMenu>("racePause", ui.canvas.transform);
        ui.pauseMenu.eventSystem = es;
        ui.pauseMenu.gameObject.SetActive(false);
        race.prefabs.results = Results();
    }

    /// <summary>
    /// The race results: the checkpoint count and the time counted up, and a menu whose
    /// "leaderboard" button ranks the time. Its unscaled clip (time is slowed to 0) plays a sound,
    /// starts the 10 s count at 0.5 s, and opens the menu with another sound at 9.5 s.
    /// </summary>
    static GameObject Results()
    {
        if (results != null)
            return results;
        GameObject root = Make.Obj("RaceResults");
        WNetriumRaceResults r = root.AddComponent<WNetriumRaceResults>();
        Transform canvas = Make.Part<Canvas>("Canvas", root.transform).transform;
        r.visual.tags = Make.Label("checkpointsHit", canvas);
        r.visual.score = Make.Label("raceTime", canvas);
        r.audioSource = root.AddComponent<AudioSource>();
        r.sounds = new[] { SystemPrefab.Sound("results", 0.5f), SystemPrefab.Sound("results done", 0.5f) };
        Animator anim = r.visual.anim = root.AddComponent<Animator>();
        anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        anim.clip = new AnimationClip("Results", 10f);
        anim.clip.AddEvent(new AnimationEvent { functionName = "Sound", time = 0f, intParameter = 0 });
        anim.clip.AddEvent(new AnimationEvent { functionName = "Score", time = 0.5f });
        anim.clip.AddEvent(new AnimationEvent { functionName = "Sound", time = 9.5f, intParameter = 1 });
        anim.clip.AddEvent(new AnimationEvent { functionName = "OpenMenu", time = 9.5f });
        r.menu = Make.Part<WMenu>("raceResults", canvas);
        r.menu.eventSystem = Make.Part<EventSystem>("EventSystem", root.transform);
        r.menu.firstSelected = Make.Button("leaderboard", r.menu.transform, r, "Call", "leaderboard").gameObject;
        r.menu.gameObject.SetActive(false);
        results = PlayerLoop.Prefab(root);
        return results;
    }

    /// <summary>
    /// The city's race: checkpoints 8 units across, on the left at (-100, 120) and straight ahead of
    /// the start point at z 70, 250 and 400; each a trigger with its light (marker) and sound.
    /// </summary>
    public static void Checkpoints()
    {
        WRace race = Make.Obj("checkpoints").AddComponent<WRace>();
        race.gameObject.AddComponent<WModeTogglable>().appearIn = new[] { WGame.WGameMode.race };
        Vector3[] at = { new Vector3(-100f, 4f, 120f), new Vector3(0f, 4f, 70f), new Vector3(0f, 4f, 250f), new Vector3(0f, 4f, 400f) };
        for (int i = 0; i < at.Length; i++)
        {
            GameObject go = Make.Obj("checkpoint" + i, race.transform, at[i]);
            go.tag = "Objective";
            WObjectiveTrigger t = go.AddComponent<WObjectiveTrigger>();
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(8f, 8f, 8f);
            box.isTrigger = true;
            t.trigger = box;
            t.marker = Make.Part<MeshRenderer>("light" + i, go.transform).gameObject;
            t.sound = Make.Part<AudioSource>("sound", go.transform);
            t.sound.clip = Make.Clip("checkpoint", 0.5f);
            race.triggers.Add(t);
        }
    }
}
