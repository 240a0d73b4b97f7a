/*
 * Runs a timed spot-tagging challenge. Init sets the target and the starting time. Begin starts
 * the HUD timer and lets the system score. Each Tag refreshes the counter and calls Finish once
 * the system's count of done spots reaches the target. Finish stops the timer and shows the
 * cleared menu. It then copies the game, system, elapsed time and score into
 * WNetriumResultsStatic, where the leaderboard screen reads them, and waits out a four-second
 * music fade before hiding the HUD and spawning the results screen. The target comes from
 * challengeTargetStatic, which the main menu sets, and -1 means every spot in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WNetriumChallengeRules
{
    // How many spots to tag.
    public int challengeTarget = 50;
    /// <summary>
    /// Set by the main menu's challenge choices and copied into challengeTarget by Init; -1 asks
    /// Init to count the scene's spots instead.
    /// </summary>
    public static int challengeTargetStatic = 50;
    // Time given.
    public float baseTime = 60.0f;
}

[System.Serializable]
public class WNetriumChallengeStatus
{
    // Are we running the challenge?
    public bool running;
    // Timer.
    public float timer;
}

[System.Serializable]
public class WNetriumChallengePrefabs
{
    public GameObject results;
    public WMenu cleared;
}

[System.Serializable]
public class WNetriumChallengeUI
{
    public Text spotCounter;
    public Text hudTimer;
    public Canvas canvas;
    public WMenu pauseMenu;
}

public class WNetriumChallenge : MonoBehaviour
{
    // Reference to the Netrium system.
    public WNetriumSystem system;

    // Challenge
    public WNetriumChallengeStatus state;
    public WNetriumChallengeRules rules;
    public WNetriumChallengePrefabs prefabs;
    public WNetriumChallengeUI ui;

    // Sounds.
    public WSoundEffect[] sounds;
    public AudioSource sound;

    public void Init()
    {
        // The serialized challengeTarget is overwritten on every Init, so its inspector value has
        // no effect once Init runs.
        rules.challengeTarget = WNetriumChallengeRules.challengeTargetStatic;

        // Set goal to be all spots.
        if (rules.challengeTarget == -1)
        {
            rules.challengeTarget = GetSpotCount();
        }

        // Set initial challenge time.
        system.time = rules.baseTime;

        // Set counter.
        UpdateSpotCounter(0);
    }

    int GetSpotCount()
    {
        // Every spot that appears in another spot's linkedTo list is dropped from the count, so
        // spots A and B, with A.linkedTo holding B, count as 1. The loop walks the copy
        // linkedCheck so that spots can be removed from the original list during it.
        List<WGraffitiSpot> spots = new List<WGraffitiSpot>(FindObjectsOfType<WGraffitiSpot>());
        List<WGraffitiSpot> linkedCheck = new List<WGraffitiSpot>(spots);

        // Remove spots that have linked spots in the scene.
        foreach (WGraffitiSpot g in linkedCheck)
        {
            foreach (WGraffitiSpot link in g.linkedTo)
            {
                if (spots.Contains(link))
                {
                    spots.Remove(link);
                }
            }
        }

        return spots.Count;
    }

    void Update()
    {
        // Update HUD timer.
        if (state.running)
        {
            // The timer counts up in scaled time and only while running, so it stops when Finish
            // clears the flag.
            state.timer += Time.deltaTime;
            ui.hudTimer.text = WGame.ToMinutes(state.timer);
        }
    }

    public void UpdateSpotCounter(int count)
    {
        ui.spotCounter.text = count.ToString() + "/" + rules.challengeTarget.ToString();
    }

    public void Begin()
    {
        state.running = true;
        system.state.canScore = true;
    }
        
    public void Tag()
    {
        UpdateSpotCounter(system.graffiti.spotsDone.Count);
        // Using >= means a count that overshoots the target still finishes the challenge.
        if (system.graffiti.spotsDone.Count >= rules.challengeTarget)
        {
            Finish();
        }
    }

    public void Finish()
    {
        // Add remaining time.
        system.ChallengeFinish();

        // Stop timer.
        state.running = false;

        // Enable "High score" menu.
        Instantiate(prefabs.cleared, ui.canvas.transform);

        // Compile results.
        CompileResults();
    }

    public void CompileResults()
    {
        WNetriumResultsStatic.game          = WGame.game;
        WNetriumResultsStatic.sys           = system;
        WNetriumResultsStatic.time          = state.timer;
        WNetriumResultsStatic.score         = system.score;
        StartCoroutine(ToResults());
    }

    IEnumerator ToResults()
    {
        StartCoroutine(WGame.game.sound.music.FadeOut(4.0f));
        // The wait matches the music fade length and, being WaitForSeconds, runs on scaled time.
        yield return new WaitForSeconds(4.0f);

        system.Hud(false);

        // Display results screen.
        Instantiate(prefabs.results);

        system.SlowTime(0.0f, 2.0f, false);
    }
}
