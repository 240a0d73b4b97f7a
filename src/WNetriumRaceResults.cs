/*
 * Results screen for the race. On Awake it reads the system and race time that
 * WNetriumRace.CompileResults stored in static holders before instantiating this prefab, and it
 * shows the checkpoint count. Score counts the time up on screen. Call handles the leaderboard
 * button, then passes every call on to the system.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class WNetriumRaceResults : MonoBehaviour
{
    WNetriumSystem sys;
    public float time;
    public WNetriumResultsAnim visual;
    public WMenu menu;
    public WSoundEffect[] sounds;
    public AudioSource audioSource;

    void Awake()
    {
        GetResults();
    }

    public void GetResults()
    {
        sys = WNetriumResultsStatic.sys;

        time = WNetriumRaceResultsStatic.time;

        Animate();
    }

    public void Animate()
    {
        visual.tags.text = WNetriumRaceResultsStatic.checkpointsHit.ToString();
    }

    public void Score()
    {
        StartCoroutine(UpdateScoreDisplay());
    }

    float timeDisplay;
    public IEnumerator UpdateScoreDisplay()
    {
        // Runs for ten real seconds, stepping by unscaled frame time because the race's SlowTime
        // leaves timeScale at 0.
        for (float elapsed = 0f; elapsed < 10f; elapsed += Time.unscaledDeltaTime)
        {
            timeDisplay = (int)Mathf.Lerp(0f, time, elapsed / 10f);

            visual.score.text = timeDisplay.ToString("F2");

            yield return null;
        }

        // Writes the exact time after the loop, since the last Lerp step stops short of elapsed
        // reaching 10.
        timeDisplay = time;
        visual.score.text = timeDisplay.ToString("F2");
    }

    public void Sound(int index)
    {
        WAudio.PlaySound(sounds[index], audioSource);
    }

    public void OpenMenu()
    {
        menu.Open(false);
    }

    public void Call(string call)
    {
        switch(call)
        {
            case "leaderboard":
                menu.Close(true);
                WScoreboard board = Instantiate(WScoreboard.scoreboard);
                board.system = sys;
                board.AddScore(time);
                board.DisplayScores(true);
                break;
        }

        // The system's switch has no "leaderboard" case, so for that call this forward does
        // nothing.
        sys.Call(call);
    }
}

[System.Serializable]
public class WNetriumRaceResultsStatic
{
    public static WGame game;
    public static int checkpointsHit;
    public static float baseTime;
    public static float time;
}
