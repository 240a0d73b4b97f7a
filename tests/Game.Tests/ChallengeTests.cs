using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeTests : GameTest
{
    void Launch(string target)
    {
        Start();
        Run("click mode_challenge\nclick " + target + "\nclick launch\nwait 3.5");
    }

    /// <summary>
    /// Tags each untagged spot the challenge counts (not done, so not a linked one) as the rhythm
    /// bar does when a segment is finished (GraffitiTests plays the bar itself), all but the
    /// last leaveOut; the first is also taken on to a throwup when asked. Returns how many.
    /// </summary>
    static int Tag(int leaveOut = 0, bool throwup = false)
    {
        WNetriumSystem system = Object.FindObjectOfType<WNetriumSystem>();
        WGraffitiSpot[] spots = Object.FindObjectsOfType<WGraffitiSpot>().Where(s => !s.done && s.pattern.value < 1).ToArray();
        for (int i = 0; i < spots.Length - leaveOut; i++)
        {
            for (int value = 1; value <= (throwup && i == 0 ? 2 : 1); value++)
            {
                spots[i].pattern.value = value;
                system.Tag(spots[i]);
            }
            Run("wait 0.1");
        }
        return spots.Length - leaveOut;
    }

    static bool Highlighted(string rank)
    {
        return Find<Text>(rank).color == Color.yellow;
    }

    [Fact]
    public void AllSpotsChallengeFinishesAtItsTargetAndRanksTheTimeAmongTheTopTen()
    {
        Launch("c_all");
        int target = Tag(1);
        Assert.Contains("spotCounter: " + target + "/" + (target + 1), Run("screen"));
        Assert.DoesNotContain("cleared", Run("screen"));
        Tag();
        string cleared = Run("screen");
        Assert.Contains("spotCounter: " + (target + 1) + "/" + (target + 1), cleared);
        Assert.Contains("clearedTitle: Challenge cleared!", cleared);
        string time = Find<Text>("hudTimer").text;

        // The music fades for 4 s, then the results count the time up and open their menu.
        string results = Run("wait 4.2\nscreen");
        Assert.DoesNotContain("score: ", results);
        Assert.DoesNotContain("menus: cleared(Clone), results", results);
        Assert.Contains("menus: cleared(Clone), results", Run("wait 2\nscreen"));
        Assert.Contains("resultTime: " + time, Run("wait 10\nscreen"));
        Assert.Equal(0f, Time.timeScale);

        string board = Run("click leaderboard\nscreen");
        Assert.Contains("menus: cleared(Clone), done, scoreboardMenu", board);
        Assert.Contains("rank1: " + time, board);
        Assert.Contains("rank2: 0:00.00", board);
        Assert.True(Highlighted("rank1"));

        // A second, slower run ranks below the first and is the one highlighted.
        Run("click retry\nwait 4.5");
        Assert.Contains("spotCounter: 0/", Run("screen"));
        Tag();
        string slower = Find<Text>("hudTimer").text;
        board = Run("wait 6.5\nclick leaderboard\nscreen");
        Assert.Contains("rank1: " + time + "\nrank2: " + slower + "\nrank3: 0:00.00", board);
        Assert.True(Highlighted("rank2"));
        Assert.False(Highlighted("rank1"));
        Assert.Contains("menus: title", Run("click end\nwait 1.5\nscreen"));
    }

    [Fact]
    public void OnlineBoardGetsScoresBestFirstSubmitsABetterScoreAndOffersDoneAfterFiveSeconds()
    {
        Launch("c_all");
        int spots = Tag();
        int score = WNetriumResultsStatic.score;
        Assert.Equal(500 * spots, score);
        Assert.Contains("gettingScoresText: Getting scores...", Run("wait 4.1\nscreen"));
        string board = Run("wait 1.5\nscreen");
        Assert.DoesNotContain("Getting scores", board);
        Assert.Contains("online1: " + score, board);
        Assert.DoesNotContain("online2", board);
        Assert.DoesNotContain("done", Run("wait 3\nscreen"));
        Assert.Contains(", done", Run("wait 0.6\nscreen"));

        // A better run is submitted and listed first; one no better is not.
        Run("click done_retry\nwait 2.5");
        Tag(0, true);
        board = Run("wait 6.5\nscreen");
        Assert.Contains("online1: " + (score + 1000) + "\nonline2: " + score + "\n", board);
        Run("wait 3.5\nclick done_retry\nwait 2.5");
        Tag();
        board = Run("wait 6.5\nscreen");
        Assert.Contains("online1: " + (score + 1000) + "\nonline2: " + score + "\n", board);
        Assert.DoesNotContain("online3", board);
    }

    [Fact]
    public void TargetAllCountsEverySpotLessTheLinkedOnesAndTheOthersAreFixed()
    {
        Launch("c_all");
        // The wall's spots a, b and c: c's linked top one and the adventure's spots don't count.
        Assert.Contains("spotCounter: 0/3\n", Run("screen"));

        Launch("c_25");
        Assert.Contains("spotCounter: 0/25", Run("screen"));
    }

    [Fact]
    public void ScoreboardsKeepTheBestTenInOrderAndDropZeroEntries()
    {
        Start();
        Run("click mode_challenge\nclick c_50");
        WScoreboard times = Object.Instantiate(WScoreboard.scoreboard);
        times.AddScore(30f);
        Assert.Equal(new[] { 30f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f }, times.GetScores());
        foreach (float t in new[] { 50f, 0f, 20f, 90f, 80f, 70f, 60f, 100f, 40f, 110f, 10f })
            times.AddScore(t);
        Assert.Equal(new[] { 10f, 20f, 30f, 40f, 50f, 60f, 70f, 80f, 90f, 100f }, times.GetScores());
        Assert.Equal(10f, PlayerPrefs.GetFloat("S_c50_0"));
        Assert.False(PlayerPrefs.HasKey("S_c50_10"));

        WScoreboard race = Object.Instantiate(Scoreboards.Prefabs()[4]);
        race.AddScore(5f);
        race.AddScore(50f);
        Assert.Equal(new[] { 50f, 5f, 0f }, race.GetScores().Take(3));
    }
}
