/*
 * Drives the game through scripted command strings: Start brings up the title and returns its
 * screen text, and Run feeds clicks, settings and waits, returning the dump that the asserts
 * search. The tests cover menu moves, settings surviving a second Start, Android resolution
 * scaling and the rider select, where PlayerPrefs and static state such as
 * WInput.controllerProfile carry over between the two boots of one test.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void TitleOpensWithMusicAndMenusMoveBackAndForth()
    {
        string title = Start();
        Assert.Contains("menus: title", title);
        Assert.Matches("songTitle: .+", title);
        // Music must already be playing on the first screen, before any menu is opened.
        Assert.True(WGame.game.sound.music.source.isPlaying);

        Assert.Contains("menus: options", Run("click options\nscreen"));
        Assert.Contains("menus: title", Run("click back\nscreen"));
        string credits = Run("click credits\nscreen");
        Assert.Contains("menus: credits", credits);
        Assert.Contains("creditsText:", credits);
        Assert.Contains("menus: title", Run("click back\nscreen"));
        // Back from the level select on the title, the first menu: the title stays.
        Assert.Contains("menus: title", Run("click mode_free\nclick backToMain\nscreen"));
        Run("click quit");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void SettingsTakeEffectAndAreThereOnTheNextStart()
    {
        Start();
        // Framerate is set by dropdown index: index 2 must come out as 30 frames per second, and
        // controller profile index 1 as ctrl.
        Run("click options\nset volume 0.3\nset framerate 2\nset controllerProfile 1");
        Assert.Equal(0.3f, WGame.game.sound.music.volume, 3);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(WInput.AndroidControllerProfile.ctrl, WInput.controllerProfile);

        // The static profile is forced back to xbox before restarting, so reading ctrl afterwards
        // shows the value came from saved settings and not from memory.
        WInput.controllerProfile = WInput.AndroidControllerProfile.xbox;
        Start();
        string options = Run("click options\nscreen");
        Assert.Contains("volume slider: 0.30", options);
        Assert.Contains("framerate dropdown: 30", options);
        Assert.Contains("controllerProfile dropdown: ctrl", options);
        Assert.DoesNotContain("resolution slider", options);
        Assert.Equal(0.3f, WGame.game.sound.music.volume, 3);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(WInput.AndroidControllerProfile.ctrl, WInput.controllerProfile);
    }

    [Fact]
    public void AndroidResolutionSliderScalesTheNativeResolution()
    {
        Start(platform: "Android");
        Run("click options\nset resolution 0.5");
        // Slider 0.5 must give 1200x675, and the stored Resolution pref holds the slider value
        // 0.5, not a pixel size.
        Assert.Equal(1200, Screen.width);
        Assert.Equal(675, Screen.height);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Resolution"));
    }

    [Fact]
    public void RiderSelectListsOnlyUnlockedRidersWithTheirDetails()
    {
        Start();
        string riders = Run("click mode_free\nclick level_city\nscreen");
        Assert.Contains("menus: riders", riders);
        Assert.Contains("riderName: Nat", riders);
        Assert.Contains("specialty: Specialty: Speed", riders);
        Assert.Contains("speed fill: 0.80", riders);
        // No unlock is stored, so Zinnie stays hidden, and with Nat the only choice r_next comes
        // back to Nat.
        Assert.False(Find<Transform>("r_zinnie").gameObject.activeSelf);
        Assert.Contains("riderName: Nat", Run("click r_next\nscreen"));

        // Unlocking rider 2 game-wide and restarting shows Jae while Zinnie stays hidden, so each
        // entry follows its own rider's flag.
        PlayerPrefs.SetInt(WNetriumAdventure.S_RiderGame(2), 1);
        Start();
        Assert.True(Find<Transform>("r_jae").gameObject.activeSelf);
        Assert.False(Find<Transform>("r_zinnie").gameObject.activeSelf);
        string jae = Run("click mode_free\nclick level_city\nclick r_next\nscreen");
        Assert.Contains("riderName: Jae", jae);
        Assert.Contains("specialty: Specialty: Tricks", jae);
        Assert.Contains("riderName: Nat", Run("click r_prev\nscreen"));
        Run("click r_next\nclick launch\nwait 1.5");
        // The spawned rider is a Jae clone, so the choice made in the select menu carries into the
        // level.
        Assert.Equal("Jae(Clone)", Object.FindObjectOfType<WRider>().name);
    }
}
