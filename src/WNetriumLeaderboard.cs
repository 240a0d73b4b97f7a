/*
 * Shows the online leaderboard on the results screen. Start reads the score and system that the
 * challenge's CompileResults saved, opens the loading panel and starts both the fetch and a timer
 * for the done menu. GetScores requests the board, waits until a score array is available and
 * writes scores into the Text slots. On its first pass it may submit the player's score and run
 * again. The constants index the elements array, which must hold the panels in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WNetriumLeaderboard : MonoBehaviour
{
    public dreamloLeaderBoard board;
    public Text[] scores;
    public WMenu[] elements;

    string playerName = string.Empty;

    WGame game;
    WNetriumSystem sys;
    int score;

    const int gettingScores     = 0;
    const int couldntGetScores  = 1;
    const int scoreboard        = 2;
    const int nameInput         = 3;
    const int doneMenu          = 4;

    void Start()
    {
        score = WNetriumResultsStatic.score;
        sys = WNetriumResultsStatic.sys;
        StartCoroutine(GetScores(false));
        // EndMenu runs independently of the fetch, so the done menu opens after five real seconds
        // whether or not any scores arrived.
        StartCoroutine(EndMenu());

        elements[gettingScores].Open(false);
    }

    IEnumerator GetScores(bool addScore)
    {
        // Submit score if we're getting new scores.
        if (addScore)
        {
            board.AddScore(playerName + "~" + score, score);
        }

        yield return new WWW("http://dreamlo.com/lb/" + board.publicCode + "/pipe");
        board.LoadScores();

        yield return new WWW("http://dreamlo.com/lb/" + board.publicCode + "/pipe");
        dreamloLeaderBoard.Score[] scoreList = board.ToScoreArray();

        // Polls once per frame until the board returns an array.
        while (scoreList == null)
        {
            scoreList = board.ToScoreArray();
            yield return null;
        }

        yield return new WaitForSecondsRealtime(0.5f);
        int counter = 0;

        foreach (dreamloLeaderBoard.Score s in scoreList)
        {
            // At most scores.Length slots are filled; any further entries in scoreList are
            // skipped.
            if (counter < scoreList.Length && counter < scores.Length)
            {
                scores[counter].text = s.score.ToString();
                counter++;
            }
        }

        // A score is only submitted on the first pass, and only when the board is empty or the
        // score beats the last shown entry. The recursive call then refreshes the board with
        // addScore true.
        if (!addScore && (scoreList.Length == 0 || score > scoreList[Mathf.Clamp(scoreList.Length - 1, 0, scores.Length - 1)].score))
        {
            StartCoroutine(GetScores(true));
        }

        DisplayScores();
    }

    void CouldntGetScores()
    {
        elements[gettingScores].Close(true);
        elements[couldntGetScores].Open(false);
    }

    void DisplayScores()
    {
        elements[gettingScores].Close(true);
        elements[scoreboard].Open(false);
    }

    IEnumerator EndMenu()
    {
        yield return new WaitForSecondsRealtime(5.0f);
        elements[doneMenu].Open(false);
    }

    public void Call(string call)
    {
        // The done menu is closed before the choice is passed on to the system.
        elements[doneMenu].Close(true);
        sys.Call(call);
    }
}
