/*
 * Keeps a top-ten high score table per board name in PlayerPrefs and shows it in UI text. AddScore
 * merges a new score into the saved list, trims it and writes it back, and marks the new entry's
 * row so Update can colour it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WScoreboard : MonoBehaviour
{
    public WNetriumSystem system;
    public string name;
    public List<float> scores;
    public List<Text> scoreText;
    public bool lowToHigh;

    public WMenu endMenu;
    public static WScoreboard scoreboard;

    public Color newScoreColour;

    private int newScoreIndex;
    private bool hasNewScore;

    void Update()
    {
        if (hasNewScore) {
            scoreText[newScoreIndex].color = newScoreColour;
        }
    }

    public void AddScore(float score)
    {
        // Ranks never saved read back as 0, so this list always starts with ten entries.
        scores = GetScores();
        scores.Add(score);
        scores.Sort(ByScore);
        if(!lowToHigh)
            scores.Reverse();
        List<float> scoresRef = new List<float>(scores);
        // The copy is iterated so that every entry of zero or below can be removed from the live
        // list, including the unused zero ranks.
        foreach(float s in scoresRef)
        {
            if(s <= 0)
                scores.Remove(s);
        }
        if(scores.Count > 10)
            scores.RemoveAt(10);
        for(int i = 0; i < scores.Count; i++)
        {
            PlayerPrefs.SetFloat(PrefsName(name, i), scores[i]);
        }
        // The score is only highlighted if it survived the trimming.
        if (scores.Contains(score)) {
            newScoreIndex = scores.IndexOf(score);
            hasNewScore = true;
        }
    }

    public List<float> GetScores()
    {
        List<float> s = new List<float>();
        for(int i = 0; i < 10; i++)
        {
            // The key is built as S_<name>_<rank>, and ranks with no saved value read as 0.
            float score = PlayerPrefs.GetFloat(PrefsName(name, i));
            s.Add(score);
        }
        return s;
    }

    public void DisplayScores(bool toMinutes)
    {
        List<float> s = GetScores();
        for(int i = 0; i < s.Count; i++)
        {
            float score = s[i];
            string str = score.ToString();
            if(toMinutes)
            {
                str = WGame.ToMinutes(score);
            }
            scoreText[i].text = str;
        }
        endMenu.Open(false);
    }

    public void End()
    {
        WGame.game.LoadScene("mainMenu", true);
    }

    public void Retry()
    {
        system.Retry(false);
    }

    public string PrefsName(string boardName, int rank)
    {
        return "S_" + boardName + "_" + rank;
    }

    private int ByScore(float s1, float s2)
    {
        return s1.CompareTo(s2);
    }
}
