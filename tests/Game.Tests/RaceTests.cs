using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    WNetriumRace race;
    WNetriumSystem system;

    /// <summary>
    /// Race from the main menu, through the 2 s countdown; the one lit checkpoint. With seed 1 no hit
    /// here lights the same checkpoint again (the code may count such a checkpoint again).
    /// </summary>
    WObjectiveTrigger Launch()
    {
        System.Environment.SetEnvironmentVariable("GAME_SEED", "1");
        Start();
        Run("click mode_challenge\nclick c_race\nclick launch\nwait 3.5");
        race = Object.FindObjectOfType<WNetriumRace>();
        system = Object.FindObjectOfType<WNetriumSystem>();
        return Lit();
    }

    /// <summary>The one checkpoint whose light and trigger are on, with the arrow aimed at it.</summary>
    WObjectiveTrigger Lit()
    {
        WObjectiveTrigger lit = Assert.Single(race.race.triggers, t => t.marker.activeSelf);
        Assert.Equal(1, race.race.triggers.Count(t => t.trigger.enabled));
        Assert.True(lit.trigger.enabled);
        Assert.Equal(lit.transform, race.ui.arrowTarget);
        Run("wait 1");
        Transform arrow = race.ui.arrow;
        Assert.True(Vector3.Angle(arrow.forward, lit.transform.position - arrow.position) < 1f);
        return lit;
    }

    /// <summary>
    /// The rider rides from the given distance short of the checkpoint (0: put inside it, all its
    /// colliders entering in one step) until 12 units past it.
    /// </summary>
    static void RideThrough(WObjectiveTrigger checkpoint, float from = 12f)
    {
        WRider rider = Object.FindObjectOfType<WRider>();
        Vector3 at = checkpoint.transform.position;
        rider.transform.position = at + new Vector3(0f, -4f, -from);
        Run("hold UpArrow");
        for (int i = 0; i < 90 && rider.transform.position.z < at.z + 12f; i++)
            Run("wait 0");
        Run("release UpArrow");
    }

    [Fact]
    public void ARaceHitsTheLitCheckpointThenShowsAndRanksItsResults()
    {
        WObjectiveTrigger lit = Launch();
        Assert.Equal(30f, system.time);
        RideThrough(lit);
        string hit = Run("screen");
        Assert.Equal(1, WNetriumRaceResultsStatic.checkpointsHit);
        Assert.Contains("addedTime: +30.0 secs", hit);
        Assert.Contains("raceTimer: 0:0", hit);
        Lit();

        string results = Run("wait 50\nscreen");
        float time = race.state.timer;
        Assert.InRange(time, 30f, 33f);
        Assert.Contains("menus: timeUp, raceResults", results);
        Assert.Contains("checkpointsHit: 1\n", results);
        Assert.Contains("raceTime: " + time.ToString("F2") + "\n", results);

        string board = Run("click leaderboard\nscreen");
        Assert.Contains("scoreboardMenu", board);
        Assert.Contains("rank1: " + WGame.ToMinutes(time) + "\n", board);
        Assert.Equal(time, PlayerPrefs.GetFloat("S_race_0"));
    }

    [Fact]
    public void OnlyTheLitCheckpointCountsItRefillsTheClockUpToTheStartTimeAndARetryCountsAfresh()
    {
        WObjectiveTrigger lit = Launch();
        Run("wait 5");
        foreach (WObjectiveTrigger dark in race.race.triggers.Where(t => t != lit))
            RideThrough(dark);
        Assert.Equal(0, WNetriumRaceResultsStatic.checkpointsHit);
        Assert.Equal(lit, Lit());
        Assert.InRange(system.remainingTime, 15f, 22f);

        for (int pass = 1; pass <= 3; pass++)
        {
            RideThrough(Lit(), pass == 1 ? 0f : 12f);
            Assert.Equal(pass, WNetriumRaceResultsStatic.checkpointsHit);
            Assert.InRange(system.remainingTime, 28f, 30f);
        }

        Run("key Escape\nclick pause_retry\nwait 3.5");
        Assert.Equal(0, WNetriumRaceResultsStatic.checkpointsHit);
    }
}
