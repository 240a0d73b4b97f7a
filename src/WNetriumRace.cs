/*
 * Runs the checkpoint race mode. Init resets the shared checkpoint count, lights one random
 * trigger and sets the system clock to the base time. Each Trigger counts the hit, lights another
 * random trigger and tops the clock up. The system calls Begin when play starts and TimeOver when
 * its clock runs out. TimeOver stores the results in static holders and, after a four second music
 * fade, shows the results prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class WNetriumRace : MonoBehaviour
{
    public WNetriumSystem system;
    public WRace race;
    public WNetriumRaceRules rules;
    public WNetriumRaceStatus state;
    public WNetriumRaceUI ui;
    public WNetriumRacePrefabs prefabs;

    private void Update()
    {
        ui.UpdateArrow();

        if(state.running)
        {
            // Counts up only between Begin and TimeOver, and this is the figure the results screen
            // shows.
            state.timer += Time.deltaTime;
            ui.hudTimer.text = WGame.ToMinutes(state.timer);
        }
    }

    public void Begin()
    {
        state.running = true;
    }

    public void TimeOver()
    {
        state.running = false;
        CompileResults();
    }

    public void Init()
    {
        race = FindObjectOfType<WRace>();
        WNetriumRaceResultsStatic.checkpointsHit = 0;
        ShuffleTriggers();
        // This sets both the starting clock and its cap: WNetriumSystem.AddTime clamps to time,
        // and PlayerInit copies time into remainingTime after this runs.
        system.time = rules.baseTime;
    }

    public void Trigger(WObjectiveTrigger trig)
    {
        trig.Trigger();
        WNetriumRaceResultsStatic.checkpointsHit++;
        ShuffleTriggers();
        // Adds a full base time, but AddTime clamps to system.time, which Init set to the same
        // base. With 60 and 20 seconds left, the clock becomes 60, not 80.
        system.AddTime(rules.baseTime);
    }

    public void ShuffleTriggers()
    {
        foreach(WObjectiveTrigger trigger in race.triggers)
        {
            trigger.Enable(false);
        }

        // Random.Range with ints excludes the upper bound, so any entry can be picked, including
        // the trigger just hit. The list needs at least one trigger.
        WObjectiveTrigger t = race.triggers[Random.Range(0, race.triggers.Count)];

        t.Enable(true);
        UpdateArrowTarget(t.transform);
    }

    public void UpdateArrowTarget(Transform t)
    {
        ui.UpdateArrowTarget(t);
    }

    public void CompileResults()
    {
        WNetriumRaceResultsStatic.time = state.timer;
        WNetriumResultsStatic.game = WGame.game;
        WNetriumResultsStatic.sys = system;

        WNetriumResultsStatic.time = state.timer;

        StartCoroutine(ToResults());
    }

    IEnumerator ToResults()
    {
        StartCoroutine(WGame.game.sound.music.FadeOut(4f));

        yield return new WaitForSeconds(4f);

        system.Hud(false);
        Instantiate(prefabs.results);

        // Ramps timeScale from 1 to 0 over two real seconds with no delay; the results screen
        // counts in unscaled time so it still animates.
        system.SlowTime(0f, 2f);
    }
}

[System.Serializable]
public class WNetriumRaceRules
{
    public float baseTime = 60f;
}

[System.Serializable]
public class WNetriumRaceStatus
{
    public bool running;
    public float timer;
}

[System.Serializable]
public class WNetriumRacePrefabs
{
    public GameObject results;
}

[System.Serializable]
public class WNetriumRaceUI
{
    public Transform arrow;
    public Transform arrowTarget;
    public Text hudTimer;
    public Canvas canvas;
    public WMenu pauseMenu;

    public void UpdateArrow()
    {
        // Turns the arrow only while it is shown and has a target; a null target leaves its last
        // rotation.
        if(arrow.gameObject.activeSelf && arrowTarget != null)
        {
            arrow.LookAt(arrowTarget);
        }
    }

    public void UpdateArrowTarget(Transform target)
    {
        arrowTarget = target;
    }
}
