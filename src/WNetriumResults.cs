/*
 * Results screen fed by WNetriumResultsStatic. On Awake it reads the system and score. Outside
 * race and challenge modes it also fills in the graffiti counts and health bonus. Score animates
 * the stored time as minutes over ten seconds. Call opens a scoreboard for the leaderboard button
 * before forwarding every call to the system.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class WNetriumResults : MonoBehaviour
{
    WNetriumSystem sys;
    public int score;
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

        score = WNetriumResultsStatic.score;

        Animate();
    }

    public void Animate()
    {
        if(WGame.game.gameMode == WGame.WGameMode.race)
        {
            return;
        }

        if(WGame.game.gameMode == WGame.WGameMode.challenge)
        {
            return;
        }

        visual.tags.text = WNetriumResultsStatic.tags.ToString("F0");
        visual.throwups.text = WNetriumResultsStatic.throwups.ToString("F0");
        visual.pieces.text = WNetriumResultsStatic.pieces.ToString("F0");
        visual.unfinished.text = WNetriumResultsStatic.unfinished.ToString("F0");
        // Health is stored as a fraction, so 0.75 shows as 75%.
        visual.healthBonus.text = (WNetriumResultsStatic.health * 100f).ToString("F0") + "%";
    }

    public void Score()
    {
        // Passes true, so this screen counts up the stored time rather than the score.
        StartCoroutine(UpdateScoreDisplay(true));
    }

    int scoreDisplay;
    float timeDisplay;
    public IEnumerator UpdateScoreDisplay(bool minutes = false)
    {
        float time = WNetriumResultsStatic.time;

        // Steps by the unscaled frame time, so the 10 second count still advances after SlowTime
        // has set timeScale to 0.
        for(float i=0f; i < 10f; i += Time.unscaledDeltaTime)
        {
            string display;
            if(minutes)
            {
                // Linear count: with a stored time of 90, at i = 5 the label shows ToMinutes(45).
                timeDisplay = Mathf.Lerp(0f, time, i/10f);
                display = WGame.ToMinutes(timeDisplay);
            }
            else
            {
                scoreDisplay = (int)Mathf.Lerp(0f, score, i/10f);
                display = scoreDisplay.ToString();
            }

            visual.score.text = display;

            yield return null;
        }

        // Sets the exact final value, since the loop ends before i reaches 10.
        if(minutes)
        {
            visual.score.text = WGame.ToMinutes(time);
        }
        else
        {
            visual.score.text = score.ToString();
        }
    }

    public void Sound(int s)
    {
        WAudio.PlaySound(sounds[s], audioSource);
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
                // Submits the stored time, not the score, and has the board display it as minutes.
                Scoreboard(WNetriumResultsStatic.time, true);
                break;
        }

        // Every call, "leaderboard" included, reaches the system, whose switch ignores strings it
        // has no case for.
        sys.Call(call);
    }

    public void Scoreboard(float value, bool toMinutes=false)
    {
        WScoreboard scoreboardInstance = Instantiate(WScoreboard.scoreboard);
        scoreboardInstance.system = sys;
        scoreboardInstance.AddScore(value);
        scoreboardInstance.DisplayScores(toMinutes);
    }
}

/// <summary>
/// Static fields outlive the objects that write them. The race writes sys and time here just before
/// instantiating the results prefab, and that prefab's Awake reads them back.
/// </summary>
[System.Serializable]
public class WNetriumResultsStatic
{
    public static WGame game;
    public static WNetriumSystem sys;

    public static float tags, throwups, pieces, unfinished;

    public static float health;

    public static int baseScore;
    public static int score;
    public static float time;
}
