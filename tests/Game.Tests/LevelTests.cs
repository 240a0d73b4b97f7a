/*
 * Runs free rides in the city through the test host and checks the countdown, movement, air
 * tricks, grinds and wallrides, pause, the time-up and game-over menus, and combo time. System and
 * Rider are looked up again on every use, so after a retry they return the reloaded run's objects
 * rather than stale ones. Launch waits only 1.5 s, so the countdown is still running when a test
 * starts. Most tests wait about two more seconds before any keys take effect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Free ride in the city: the level start, riding, tricks, grinds, the clock and pause.</summary>
public class LevelTests : GameTest
{
    static WNetriumSystem System => Object.FindObjectOfType<WNetriumSystem>();
    static WRider Rider => Object.FindObjectOfType<WRider>();

    void Launch(string rider = "")
    {
        Start();
        // rider holds extra click commands and must end in a newline. Empty keeps the default
        // rider.
        Run("click mode_free\nclick level_city\n" + rider + "click launch\nwait 1.5");
    }

    [Fact]
    public void LaunchSpawnsTheRiderAtTheStartAndTheCountdownLocksInput()
    {
        Launch();
        Assert.Equal("Nat(Clone)", Rider.name);
        Assert.Equal("city", SceneManager.activeSceneName);
        Assert.Contains("time: 120.0", Run("screen"));
        // During the countdown input is off and pausing is blocked. Holding UpArrow leaves the
        // rider between z 0 and 16.
        Run("hold UpArrow\nwait 1.2");
        Assert.False(System.input.enabled);
        Assert.InRange(Rider.transform.position.z, 0f, 16f);
        Assert.False(System.state.canPause);

        // Once the countdown ends the held key moves the rider past z 20, and the 120 s clock
        // starts falling.
        Run("wait 2");
        Assert.True(System.input.enabled);
        Assert.True(Rider.transform.position.z > 20f);
        Assert.True(System.remainingTime < 119f);
        Assert.Matches("time: 11[0-9]", Run("screen"));
    }

    [Fact]
    public void TheRiderAcceleratesJumpsLandsDashesAndTurns()
    {
        Launch();
        Run("wait 2\nhold UpArrow\nwait 1");
        float speed = Rider.state.speed;
        Assert.True(speed > 5f);
        Assert.Matches("speedometre: \\s*\\d", Run("screen"));
        // Four X presses while riding fill the energy bar above 0.1.
        Run("key X\nwait 0.2\nkey X\nwait 0.2\nkey X\nwait 0.2\nkey X");
        Assert.Matches("energyBar fill: 0\\.[1-9]", Run("screen"));
        float x = Rider.transform.position.x;
        Run("release UpArrow\nhold RightArrow\nwait 0.5\nrelease RightArrow");
        Assert.True(Rider.transform.position.x > x + 1f);

        float heading = Rider.transform.eulerAngles.y;
        // Z held for 0.8 s turns the rider between 120° and 180°. DeltaAngle handles the wrap at
        // 360°.
        Run("key Z 0.8\nwait 0.5");
        Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(heading, Rider.transform.eulerAngles.y)), 120f, 180f);

        Run("hold UpArrow\nkey Space\nwait 0.2");
        Assert.True(Rider.transform.position.y > 1f);
        Run("wait 1.5");
        Assert.InRange(Rider.transform.position.y, -0.1f, 0.6f);
    }

    [Fact]
    public void AnAirTrickScoresOnLandingAndAddsComboTime()
    {
        Launch();
        // The trick shows 250 as added score but leaves the score at 0 while the rider is in the
        // air. Landing banks 250 and adds 0.5 s.
        Run("wait 2\nhold UpArrow\nwait 1\nkey Space\nwait 0.05\nkey X\nwait 0.1");
        string air = Run("screen");
        Assert.Matches("trick: \\w+", air);
        Assert.Contains("addedScore: 250", air);
        Assert.Equal(0, System.score);

        Run("wait 1.5");
        Assert.Equal(250, System.score);
        Assert.Contains("addedTime: +0.5 secs", Run("screen"));
    }

    [Fact]
    public void TheRiderGrindsTheRailAndRidesTheWallAndJumpsOff()
    {
        Launch();
        // 3.5 s riding ahead reaches the rail. A jump there puts the rider in state 200 at a
        // height of 2 to 3.2.
        Run("wait 2\nhold UpArrow\nwait 3.5\nkey Space\nwait 0.6");
        Assert.Equal(200, Rider.state.state);
        Assert.InRange(Rider.transform.position.y, 2f, 3.2f);
        Assert.Matches("trick: \\w+", Run("screen"));
        Run("release UpArrow\nhold RightArrow\nkey Space\nwait 1.5");
        Assert.NotEqual(200, Rider.state.state);

        // A retry resets the run, then the rider rides right onto the wall. State 300 is the
        // wallride, and a jump plus riding left takes the rider off it, back below x 5.
        Run("release RightArrow\nkey Escape\nclick pause_retry\nwait 3.5\nhold UpArrow\nwait 1.5\nrelease UpArrow\nhold RightArrow\nwait 0.5\nhold UpArrow\nkey Space\nwait 0.3");
        Assert.Equal(300, Rider.state.state);
        Assert.Contains("trick: Wallride", Run("screen"));
        Run("key Space\nrelease RightArrow\nrelease UpArrow\nhold LeftArrow\nwait 1");
        Assert.NotEqual(300, Rider.state.state);
        Assert.True(Rider.transform.position.x < 5f);
    }

    [Fact]
    public void PauseStopsTimeAndItsMenuWorks()
    {
        Launch();
        Run("wait 3\nkey Escape");
        // While paused, the time scale is 0 and a second's wait leaves the remaining time
        // unchanged.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("menus: pause", Run("screen"));
        float left = System.remainingTime;
        Run("wait 1");
        Assert.Equal(left, System.remainingTime);

        Run("click pause_continue\nwait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(System.remainingTime < left);

        // A retry from pause restores the time scale and the full 120 s.
        Run("key Escape\nclick pause_retry\nwait 2");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(120f, System.remainingTime);

        Run("key Escape\nwait 0.1\nclick pause_menu\nwait 1.5");
        Assert.Contains("menus: title", Run("screen"));
    }

    [Fact]
    public void TheClockRunningOutOpensTimeUpWithRetryAndMenu()
    {
        Launch();
        // 123 s covers the 120 s clock plus the rest of the countdown.
        Run("wait 123");
        string up = Run("screen");
        Assert.Contains("menus: timeUp", up);
        Assert.Contains("time: 0.0", up);
        Run("click timeo_retry\nwait 4");
        Assert.True(System.remainingTime > 100f);
        Run("wait 121\nclick timeo_menu\nwait 1.5");
        Assert.Contains("menus: title", Run("screen"));
    }

    [Fact]
    public void LosingAllHealthOnTheHazardOpensGameOver()
    {
        Launch();
        // Thirty seconds on the grates drains all 100 health.
        Run("wait 2\nhold DownArrow\nwait 30\nrelease DownArrow\nwait 3");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("menus: gameOver", Run("screen"));
        Run("click gameo_retry\nwait 2");
        Assert.Equal(100f, Rider.state.health);
        Run("wait 2\nhold DownArrow\nwait 30\nrelease DownArrow\nwait 3\nclick gameo_menu\nwait 1.5");
        Assert.Contains("menus: title", Run("screen"));
    }

    [Fact]
    public void ComboTimeIsAddedUpToTheStartTimeAndNotAfterTheClockEnds()
    {
        Launch();
        Run("wait 10");
        WNetriumSystem system = System;
        float left = system.remainingTime;
        // 2500 points add 5 s, the same rate as 250 adding 0.5 s. 50000 points would add far more,
        // but the clock is capped at its 120 s start.
        system.EndCombo(2500);
        Assert.Equal(left + 5f, system.remainingTime, 3);
        system.EndCombo(50000);
        Assert.Equal(120f, system.remainingTime);

        // With scoring off, a combo adds no time.
        system.state.canScore = false;
        system.EndCombo(2500);
        Assert.Equal(120f, system.remainingTime);

        // Once the clock is over, AddTime leaves it at 0.
        system.TimeOver();
        system.AddTime(10f);
        Assert.Equal(0f, system.remainingTime);
    }
}
