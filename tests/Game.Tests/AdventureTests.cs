/*
 * Plays adventure mode through scripted input and checks what comes of it. Each test starts the
 * game and feeds Run scripts of click, key, hold, wait and screen commands. It then matches the
 * text that screen returns, or reads WNetriumAdventure, its missions and its HUD animator
 * directly. LoadFile writes save file 1's PlayerPrefs between two Start calls and then loads that
 * file from the menu, so a test can begin past the intro with chosen points and cleared missions.
 * Announced reads the HUD animator's Triggers/ values, and tests reset one before checking the
 * same announcement twice.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdventureTests : GameTest
{
    // Return ends each typed paragraph (New game: the intro's four, then Warm-up's two).
    static string Talk(int paragraphs)
    {
        // Each paragraph gets a two-second wait before its Return, so Talk(2) is four script
        // lines: wait, key, wait, key.
        return string.Concat(Enumerable.Repeat("wait 2\nkey Return\n", paragraphs));
    }

    /// <summary>Starts with file 1 holding the given points and cleared missions (mission1 is M0).</summary>
    void LoadFile(int points, params int[] cleared)
    {
        Start();
        PlayerPrefs.SetInt(WNetriumAdventure.S_GameFile(1), 1);
        PlayerPrefs.SetInt("ADV_GF1_CP", points);
        // Mission index m is stored as ADV_GF1_M{m}_cleared, so LoadFile(60, 0, 2) marks M0 and
        // M2, that is mission1 and mission3.
        foreach (int m in cleared)
            PlayerPrefs.SetInt("ADV_GF1_M" + m + "_cleared", 1);
        Start();
        // Opens adventure mode, picks file 1 and lets two seconds of game time pass before the
        // test goes on.
        Run("click mode_adventure\nclick load1\nwait 2");
    }

    /// <summary>
    /// Expression-bodied, so the adventure is looked up again on each use rather than kept from an
    /// earlier Start.
    /// </summary>
    static WNetriumAdventure Adventure => Find<WNetriumAdventure>("adventure");

    static bool Announced(string action)
    {
        // A trigger stays set until it is reset, so a test that checks the same announcement again
        // calls ResetTrigger first.
        return Adventure.HUD.anim.GetBool("Triggers/" + action);
    }

    [Fact]
    public void MissionsLaunchClearUnlockAndAreListedMarkedAndRetried()
    {
        Start();
        // The new game's four intro paragraphs are talked through, after which Kite is the speaker
        // on screen.
        Assert.Contains("characterName: Kite", Run("click mode_adventure\nclick new1\nwait 2\n" + Talk(4) + "wait 2\nscreen"));
        // Warm-up's own two paragraphs follow, and its mission text on screen shows it has
        // started.
        Assert.Contains("missionText: Ride through both gates ahead.", Run(Talk(2) + "wait 0.5\nscreen"));
        WNetriumAdventure a = Adventure;
        WNetriumMission warmUp = Find<WNetriumMission>("mission1");

        // The locked boss trigger on the way does nothing.
        Run("hold UpArrow\nwait 1.3");
        // After 1.3 seconds the rider has passed the locked boss trigger, yet Warm-up is still
        // current and the titan stays hidden.
        Assert.Same(warmUp, a.currentMission);
        Assert.False(Find<Transform>("tinTitan").gameObject.activeSelf);
        // 2.2 more seconds, 3.5 in all, carry the rider through both gates.
        string cleared = Run("wait 2.2\nrelease UpArrow\nwait 0.5\nscreen");
        Assert.True(warmUp.cleared);
        Assert.Contains("joinedMessage: Zinnie has joined you!", cleared);
        Assert.True(Announced("OK") && Announced("New Missions"));

        string list = Run("key Escape\nclick pause_missions\nscreen");
        Assert.Contains("menus: missions\n", list);
        // Rows follow missionsOrdered as checked in the unlock test, so the ???? row is mission5;
        // the cleared Warm-up is listed as missionDone instead of mission.
        Assert.Contains("missionCounter: 1 / 7\nclearPoints: 20 / 180\nspots: 0 / 6\nmissionDone(Clone): Warm-up\nmissionScore(Clone): 20\n"
            + "mission(Clone): Spot Sprint\nmissionScore(Clone): 20\nmission(Clone): Paint Job\nmissionScore(Clone): 20\n"
            + "mission(Clone): High Score\nmissionScore(Clone): 20\nmission(Clone): Grate Leap\nmissionScore(Clone): 30\n"
            + "mission(Clone): Air Show\nmissionScore(Clone): 30\nmission(Clone): ????\nmissionScore(Clone): ????\n", list);
        // Rows count from 1 among the mission(Clone) entries, since row 4 targets mission4 below;
        // row 6 is the ???? one, and its button is inactive.
        Assert.Equal("no active button mission(Clone)\n", Run("click mission(Clone) 6"));

        // The arrow, in front of the rider camera, points the way from the rider to the chosen mission.
        Run("click mission(Clone) 4\nwait 0");
        Assert.Equal(1f, Time.timeScale);
        Transform arrow = a.HUD.missionArrow, target = Find<WNetriumMission>("mission4").transform;
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Same(target, a.HUD.missionArrowTarget);
        // The arrow points within 15 degrees of the line from the rider to mission4.
        Assert.True(Vector3.Angle(arrow.forward, target.position - a.system.rider.transform.position) < 15f);

        // Retry restarts the last mission at its trigger, without its talk; clearing it again adds
        // nothing and announces no rider again.
        a.HUD.anim.ResetTrigger("Triggers/Joined");
        Assert.Contains("missionText: Ride through both gates ahead.", Run("key Escape\nclick pause_retryMission\nwait 0.5\nscreen"));
        // The mission retried is Warm-up, the last one launched, so the rider is back within half
        // a unit of (0, 0, 15).
        Assert.True(Vector3.Distance(new Vector3(0f, 0f, 15f), a.system.rider.transform.position) < 0.5f);
        Run("hold UpArrow\nwait 3.5\nrelease UpArrow");
        Assert.Null(a.currentMission);
        // Still 20, because the repeat clear added no points.
        Assert.Equal(20, a.missionInterface.clearPoints);
        Assert.False(Announced("Joined"));
    }

    [Fact]
    public void AnyOneObjectiveClearsAnAnyMissionTheVanSprayed()
    {
        LoadFile(20, 0);
        WNetriumMission paintJob = Find<WNetriumMission>("mission6");
        // Riding up and left for 0.8 seconds reaches Paint Job's trigger and launches it.
        Run("hold LeftArrow\nhold UpArrow\nwait 0.8\nrelease LeftArrow\nrelease UpArrow");
        Assert.Same(paintJob, Adventure.currentMission);
        Run("key Escape\nclick pause_retryMission\nwait 0.5\nhold T\nwait 2.5\nrelease T");
        Assert.True(Find<WSprayable>("van_paint").done);
        Assert.True(paintJob.cleared);
        // Finishing one objective clears the whole mission and empties its remaining list.
        Assert.Empty(paintJob.remainingObjectives);
    }

    [Fact]
    public void GrateLeapClearsInTheAirAndFailsOnLandingOrDamage()
    {
        LoadFile(20, 0);
        WNetriumAdventure a = Adventure;
        WNetriumMission leap = Find<WNetriumMission>("mission4");
        // Holding DownArrow for 2.4 seconds and then jumping takes the rider through the gate in
        // the air.
        Run("hold DownArrow\nwait 2.4\nkey Space\nwait 0.5\nrelease DownArrow\nwait 1");
        Assert.True(leap.cleared);
        // The 20 loaded points plus Grate Leap's 30 from the missions list give 50.
        Assert.Equal(50, a.missionInterface.clearPoints);

        // Retried (it stands at its trigger facing the gate), a jump that lands fails it.
        Assert.Contains("missionText: Jump through the gate", Run("key Escape\nclick pause_retryMission\nwait 0.5\nscreen"));
        // A jump one second after the retry lands, and the mission text is gone from the screen.
        Assert.DoesNotContain("missionText", Run("wait 1\nkey Space\nwait 1\nscreen"));
        Assert.Null(a.currentMission);
        Assert.True(Announced("Failed"));

        // Retried again, riding on the ground through the gate counts for nothing, the grate's damage fails it.
        a.HUD.anim.ResetTrigger("Triggers/Failed");
        a.HUD.anim.ResetTrigger("Triggers/OK");
        Run("key Escape\nclick pause_retryMission\nwait 0.5\nhold DownArrow\nwait 2");
        Assert.Null(a.currentMission);
        Assert.True(Announced("Failed"));
        // There is no OK, and health below 100 shows the grate did damage.
        Assert.False(Announced("OK") || a.system.rider.state.health == 100f);
    }

    [Fact]
    public void BossAppearsWithItsThemeAndTheCameraOnItAndItsClearIsSaved()
    {
        // This loads 60 points with Warm-up and Air Show cleared. The unlock test shows that 60
        // points with Warm-up alone leave the boss locked.
        LoadFile(60, 0, 2);
        WNetriumAdventure a = Adventure;
        GameObject titan = Find<Transform>("tinTitan").gameObject;
        Assert.False(titan.activeSelf);
        string fight = Run("hold UpArrow\nwait 1.6\nscreen");
        Assert.True(titan.activeSelf);
        Assert.Contains("songTitle: Tin Titan Theme", fight);
        Assert.Contains("missionText: Tag the Tin Titan's three weak spots!", fight);
        // While the fight lasts, the rider camera's orbit keeps the titan as its second target.
        Assert.Same(titan, a.system.cameras.riderCam.orbit.secondaryTarget);

        // Weak spots at z 70 and 90, Kite's talk on the rail, the last weak spot at z 150.
        Run("wait 2.6\n" + Talk(2) + "wait 1.5");
        Assert.True(a.boss.cleared);
        Assert.False(titan.activeSelf);
        Assert.Null(a.system.cameras.riderCam.orbit.secondaryTarget);
        // The boss clear is written to PlayerPrefs under the key that S_Boss(1) gives for file 1.
        Assert.Equal(1, PlayerPrefs.GetInt(WNetriumAdventure.S_Boss(1)));
    }

    [Fact]
    public void HintShowsItsTextAndTheDialogueHidesTheGameTypesWaitsAndGivesItBack()
    {
        LoadFile(20, 0);
        WNetriumAdventure a = Adventure;
        Assert.Contains("tutorialText: Press Space to jump, and X in the air for a trick.", Run("hold UpArrow\nwait 0.8\nscreen"));

        // Riding 3.5 more seconds and then stopping brings the rider to Kite, and her talk begins.
        Run("wait 3.5\nrelease UpArrow\nwait 1");
        GameObject kite = Find<Transform>("Kite").gameObject;
        Text text = Find<Text>("dialogueText");
        Assert.Equal("Hey! Over here.", text.text);
        // While Kite talks she stands at kiteMark, the HUD and rider are hidden, and the rider
        // camera sits at kiteShot.
        Assert.Equal(Find<Transform>("kiteMark").position, kite.transform.position);
        Assert.False(Find<Transform>("kiteTalk").gameObject.activeSelf);
        Assert.False(a.system.HUD.gameObject.activeSelf);
        Assert.False(a.system.rider.gameObject.activeSelf);
        Assert.Equal(Find<Transform>("kiteShot").position, a.system.cameras.riderCam.transform.position);
        // Escape during dialogue opens no menu.
        Assert.Contains("menus: \n", Run("key Escape\nscreen"));

        Run("key Return\nwait 0.5");
        // xUnit's StartsWith takes (prefix, text), so the part typed after 0.5 seconds must be a
        // prefix of the full line.
        Assert.StartsWith(text.text, "The Tin Titan covers every wall we paint.");
        Assert.InRange(text.text.Length, 10, 40);
        // Kite's animator layer 1 is at full weight while the line types and drops back to 0 once
        // the line is complete.
        Assert.Equal(1f, kite.GetComponent<Animator>().GetLayerWeight(1));
        Run("wait 3");
        Assert.Equal("The Tin Titan covers every wall we paint. Clear enough missions and we take it down.", text.text);
        Assert.Equal(0f, kite.GetComponent<Animator>().GetLayerWeight(1));

        // Return after the last line ends the talk: Kite goes away, and the HUD, rider and rider
        // camera come back.
        Run("key Return\nwait 0.2");
        Assert.False(kite.activeSelf);
        Assert.True(a.system.HUD.gameObject.activeSelf);
        Assert.True(a.system.rider.gameObject.activeSelf);
        Assert.True(a.system.cameras.riderCam.enabled);
        Assert.Contains("menus: adventurePause", Run("key Escape\nscreen"));
    }

    [Fact]
    public void MissionsUnlockByPriceAndRequiredMissionsAndListByPriceThenPointsThenName()
    {
        LoadFile(20, 0);
        WNetriumAdventure a = Adventure;
        // Missions are ordered by price, then points, then name.
        Assert.Equal(new[] { "mission1", "mission2", "mission6", "mission7", "mission4", "mission3", "mission5" }, a.missionsOrdered.Select(m => m.name));
        WNetriumMission warmUp = Find<WNetriumMission>("mission1"), airShow = Find<WNetriumMission>("mission3");
        Assert.False(airShow.locked);

        // One point below Air Show's price of 20 locks it and disables its start trigger.
        airShow.LockCheck(19);
        Assert.True(airShow.locked);
        Assert.False(airShow.startTrigger.enabled);
        // With Warm-up uncleared, even 100 points leave Air Show locked.
        warmUp.cleared = false;
        airShow.LockCheck(100);
        Assert.True(airShow.locked);
        warmUp.cleared = true;
        // The second argument unlocks without the New Missions announcement; the 19-then-20 calls
        // below, which lack it, do announce.
        airShow.LockCheck(20, true);
        Assert.False(airShow.locked);
        Assert.True(airShow.startTrigger.enabled);
        Assert.False(Announced("New Missions"));
        airShow.LockCheck(19);
        airShow.LockCheck(20);
        Assert.True(Announced("New Missions"));
        a.boss.LockCheck(60);
        Assert.True(a.boss.locked);
    }

    [Fact]
    public void ClearCheckTimeLimitAndClearPointsFollowTheirRules()
    {
        LoadFile(20, 0);
        WNetriumAdventure a = Adventure;
        WNetriumMission m = Find<WNetriumMission>("mission2");
        WRider rider = a.system.rider;

        // A combo target comes first, then a score target, then the objectives.
        m.winIf.comboThreshold = 100;
        m.winIf.scoreThreshold = 50;
        a.system.score = 1000;
        rider.state.comboScore = 99;
        Assert.False(m.ClearCheck());
        rider.state.comboScore = 100;
        Assert.True(m.ClearCheck());
        m.winIf.comboThreshold = 0;
        a.system.score = 49;
        Assert.False(m.ClearCheck());
        a.system.score = 50;
        Assert.True(m.ClearCheck());
        // With no targets left, the remaining objectives block the clear until the list is
        // emptied.
        m.winIf.scoreThreshold = 0;
        Assert.False(m.ClearCheck());
        m.remainingObjectives.Clear();
        Assert.True(m.ClearCheck());

        // The time limit runs out: failed. Met on the last tick, after the loop's last check: cleared.
        m.failIf.timeLimit = 0.01f;
        // LaunchMission starts m directly, and the 0.1-second wait outlasts the 0.01-second limit.
        a.LaunchMission(m);
        Assert.Same(m, a.currentMission);
        Run("wait 0.1");
        Assert.Null(a.currentMission);
        Assert.True(Announced("Failed"));
        Assert.False(m.cleared);
        a.LaunchMission(m);
        m.remainingObjectives.Clear();
        Run("wait 0.1");
        Assert.True(m.cleared);
        // The loaded 20 points plus mission2's 20 give 40, and a second DoMissionClear adds
        // nothing.
        Assert.Equal(40, a.missionInterface.clearPoints);
        a.DoMissionClear(m);
        Assert.Equal(40, a.missionInterface.clearPoints);

        // Its spots are its objectives: tagged as the bar tags them, the last one ends the mission.
        m.failIf.timeLimit = 0f;
        a.LaunchMission(m);
        m.spots[0].pattern.value = 1;
        a.system.Tag(m.spots[0]);
        Run("wait 0.1");
        // With one of two spots tagged, the mission runs on.
        Assert.Same(m, a.currentMission);
        m.spots[1].pattern.value = 1;
        a.system.Tag(m.spots[1]);
        Run("wait 0.1");
        Assert.Null(a.currentMission);

        // All points, then all missions cleared, are announced.
        a.missionInterface.clearPoints = 1000;
        a.Tag(Find<WGraffitiSpot>("spotFree"));
        Assert.True(Announced("All Points"));
        Assert.Equal("1/6", a.HUD.spotCounter.text);
        Assert.False(Announced("All Clear"));
        // Marks every other non-boss mission cleared, so clearing the boss completes the set.
        a.clearedMissions.AddRange(a.missions.Where(x => x != a.boss && !x.cleared));
        a.DoMissionClear(a.boss);
        Assert.True(Announced("All Clear"));
    }
}
