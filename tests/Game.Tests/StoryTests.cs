/*
 * Tests adventure save files kept in PlayerPrefs under ADV_GF<n>_ keys. LoadFile plants a file's
 * keys and loads it through the menu; the tests then ride, save or reach game over, restart and
 * load again to compare what comes back. Restarting between steps shows that values come from
 * storage and not from objects still in memory.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryTests : GameTest
{
    /// <summary>
    /// Each paragraph gets two seconds before Return moves on; Talk(2) yields two such pairs,
    /// Talk(0) an empty script.
    /// </summary>
    static string Talk(int paragraphs)
    {
        return string.Concat(Enumerable.Repeat("wait 2\nkey Return\n", paragraphs));
    }

    /// <summary>Starts with file 1 holding these int keys (after "ADV_GF1_"), then loads it.</summary>
    void LoadFile(params string[] keys)
    {
        // The first Start runs before the keys are written and the second after, so the adventure
        // menu is built with file 1 already present.
        Start();
        PlayerPrefs.SetInt(WNetriumAdventure.S_GameFile(1), 1);
        foreach (string k in keys)
            PlayerPrefs.SetInt("ADV_GF1_" + k.Split('=')[0], int.Parse(k.Split('=')[1]));
        Start();
        Run("click mode_adventure\nclick load1\nwait 2");
    }

    /// <summary>
    /// Looked up on every use, so after a reload it finds the new adventure object; held references
    /// such as a must be fetched again.
    /// </summary>
    static WNetriumAdventure Adventure => Find<WNetriumAdventure>("adventure");

    [Fact]
    public void SwitchPointOpensTheRiderMenuAndTheChosenRiderLeavesFromItsExit()
    {
        LoadFile("CP=20", "M0_cleared=1", "r1_ul=1");
        Assert.True(Find<Transform>("switchPoint").gameObject.activeSelf);
        string menu = Run("hold UpArrow\nhold RightArrow\nwait 2\nrelease UpArrow\nrelease RightArrow\nscreen");
        Assert.Contains("menus: riderMenu", menu);
        Assert.Contains("riderName: Nat", menu);
        // No Nat is spawned while the rider menu is up; the file unlocks rider 1, so Zinnie is
        // listed and Jae is not.
        Assert.Null(Host.Find<WRider>("Nat(Clone)", r => true));
        Assert.True(Find<Transform>("r_zinnie").gameObject.activeSelf);
        Assert.False(Find<Transform>("r_jae").gameObject.activeSelf);

        string zinnie = Run("click r_next\nscreen");
        Assert.Contains("riderName: Zinnie", zinnie);
        Assert.Contains("specialty: Specialty: Graffiti", zinnie);
        Assert.Contains("menus: \n", Run("click r_select\nwait 0.1\nscreen"));
        WRider rider = Adventure.system.rider;
        Assert.Equal("Zinnie(Clone)", rider.name);
        // The chosen rider appears within one unit of (28, 0, 70) and passes z 80 after one second
        // of riding.
        Assert.True(Vector3.Distance(new Vector3(28f, 0f, 70f), rider.transform.position) < 1f);
        Assert.True(Adventure.system.cameras.riderCam.enabled);
        Run("hold UpArrow\nwait 1\nrelease UpArrow");
        Assert.True(rider.transform.position.z > 80f);

        Run("key Escape\nclick pause_savemenu1\nclick save\nclick back\nclick pause_continue");
        Assert.Equal(1, PlayerPrefs.GetInt(WNetriumAdventure.S_CurrentRider(1)));
        Assert.Equal(1f, Time.timeScale);
        Run("key Escape\nclick pause_menu\nwait 2\nclick mode_adventure\nclick load1\nwait 2");
        Assert.Equal("Zinnie(Clone)", Adventure.system.rider.name);
    }

    [Fact]
    public void SaveMenusAndGameOverWriteTheFileThatLoadRestoresAfterARestart()
    {
        LoadFile("CP=20", "M0_cleared=1", "r1_ul=1");
        // This ride takes file 1 from 20 to 50 clear points, which the first save menu writes
        // before returning to the title.
        Run("hold DownArrow\nwait 2.4\nkey Space\nwait 0.5\nrelease DownArrow\nwait 1");
        Assert.Contains("menus: title", Run("key Escape\nclick pause_savemenu1\nclick savemenu1_save\nwait 2\nscreen"));
        Assert.Equal(50, PlayerPrefs.GetInt("ADV_GF1_CP"));

        Start();
        Run("click mode_adventure");
        // File 2 was never written, so its load button is disabled and a click reports no active
        // button.
        Assert.False(Find<Button>("load2").interactable);
        Assert.Contains("no active button load2", Run("click load2"));
        Assert.False(Find<Transform>("cleared1").gameObject.activeSelf);
        string list = Run("click load1\nwait 2\nkey Escape\nclick pause_missions\nscreen");
        Assert.Contains("missionCounter: 2 / 7\nclearPoints: 50 / ", list);
        Assert.Contains("missionDone(Clone): Warm-up", list);
        Assert.Contains("missionDone(Clone): Grate Leap", list);
        Assert.True(Find<Transform>("switchPoint").gameObject.activeSelf);

        // Riding over the grates to game over saves the file too.
        PlayerPrefs.DeleteKey("ADV_GF1_CP");
        // The CP key is deleted first, so finding 50 again shows that reaching game over wrote it.
        Assert.Contains("menus: gameOver", Run("click missions_back\nclick pause_continue\nhold DownArrow\nwait 30\nscreen"));
        Assert.Equal(50, PlayerPrefs.GetInt("ADV_GF1_CP"));

        Run("click gameo_retry\nwait 2\nkey Escape\nclick pause_savemenu2\nclick savemenu2_save");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void NewGamePlaysTheIntroIntoTheLevelAndTheEndingRollsTheCreditsBackToTheMenu()
    {
        Start();
        Assert.Contains("characterName: Kite\ndialogueText: Another night in the city. The walls are bare again.\n",
            Run("click mode_adventure\nclick new1\nwait 3\nscreen"));
        Assert.Equal(Find<Transform>("introShot").position, Find<Transform>("introCam").position);
        Assert.Contains("characterName: Nat", Run(Talk(2) + "wait 0.5\nscreen"));
        Run(Talk(2) + "wait 1.5");
        Assert.Equal("city", SceneManager.activeSceneName);
        Assert.Equal(WGame.WGameMode.adventure, WGame.game.gameMode);
        // A new file starts with zero clear points and without the switch point.
        Assert.Equal(0, Adventure.missionInterface.clearPoints);
        Assert.False(Find<Transform>("switchPoint").gameObject.activeSelf);

        // Beating the boss calls the ending: saved, no pausing, a fade, then the ending scene.
        LoadFile("CP=60", "M0_cleared=1", "M2_cleared=1");
        Run("hold UpArrow\nwait 4.2\n" + Talk(2) + "wait 1.5");
        // The boss flag is saved for file 1 and pausing is off before the ending scene loads.
        Assert.Equal(1, PlayerPrefs.GetInt(WNetriumAdventure.S_Boss(1)));
        Assert.False(Adventure.system.state.canPause);
        Assert.Contains("characterName: Kite", Run("release UpArrow\nwait 4\nscreen"));
        Assert.Equal("ending", SceneManager.activeSceneName);
        Run(Talk(2));
        WNetriumCredits credits = Find<WNetriumCredits>("credits");
        Assert.True(credits.anim.GetBool("Triggers/Music"));
        Assert.Contains("card1: W\ncard2: a game of graffiti and skating\n", Run(Talk(2) + "wait 2.5\nscreen"));
        Assert.Contains("card1: Thanks for playing\n", Run("wait 7\nscreen"));
        // The closing card still shows five seconds later; Return leaves it, and the adventure
        // menu then marks file 1 cleared.
        Assert.Contains("card1: Thanks for playing\n", Run("wait 5\nscreen"));
        Run("key Return\nwait 6\nclick mode_adventure");
        Assert.Equal("mainMenu", SceneManager.activeSceneName);
        Assert.True(Find<Transform>("cleared1").gameObject.activeSelf);
    }

    [Fact]
    public void SaveThenLoadGivesTheSameProgressUnlocksGoPerFileAndForTheGameAndEraseClearsOneFile()
    {
        LoadFile("CP=20", "M0_cleared=1");
        WNetriumAdventure a = Adventure;
        WGraffitiSpot spot = Find<WGraffitiSpot>("spotFree");
        // The spot gets pattern 2 from rider prefab 2, ul_jae unlocks rider 2, and the same state
        // is saved into both file 2 and file 3.
        spot.pattern.value = 2f;
        spot.taggedBy = Riders.Prefab(2);
        a.Tag(spot);
        a.Call("ul_jae");
        a.boss.cleared = true;
        a.SaveProgress(2);
        a.SaveProgress(3);
        Assert.Equal(1, PlayerPrefs.GetInt(WNetriumAdventure.S_RiderFile(2, 2)));
        Assert.Equal(1, PlayerPrefs.GetInt(WNetriumAdventure.S_RiderGame(2)));
        // The unlock reaches the saved files and the game-wide key, but not file 1.
        Assert.False(PlayerPrefs.HasKey(WNetriumAdventure.S_RiderFile(1, 2)));

        Start();
        Run("click mode_adventure\nclick load2\nwait 2");
        a = Adventure;
        spot = Find<WGraffitiSpot>("spotFree");
        Assert.Equal(30, a.missionInterface.clearPoints);
        Assert.Equal(new[] { "mission1", "mission5" }, a.clearedMissions.Select(m => m.name));
        Assert.Equal(2f, spot.pattern.value);
        Assert.Contains(spot, a.clearedSpots);
        Assert.Same(Riders.Prefab(2), spot.taggedBy);
        Assert.True(a.boss.cleared);
        Assert.False(a.boss.startTrigger.enabled);
        Assert.False(a.riderInterface.riderData.riders[2].locked);
        Assert.True(a.riderInterface.riderData.riders[1].locked);
        Assert.Equal("Nat(Clone)", a.system.rider.name);

        // With eraseProgress set, loading file 3 starts empty and removes its keys, while file 2
        // keeps its points and unlock.
        WGame.game.debug.eraseProgress = true;
        Run("key Escape\nclick pause_menu\nwait 2\nclick mode_adventure\nclick load3\nwait 2");
        Assert.Equal(0, Adventure.missionInterface.clearPoints);
        Assert.False(PlayerPrefs.HasKey("ADV_GF3_CP") || PlayerPrefs.HasKey(WNetriumAdventure.S_RiderFile(3, 2)));
        Assert.Equal(30, PlayerPrefs.GetInt("ADV_GF2_CP"));
        Assert.Equal(1, PlayerPrefs.GetInt(WNetriumAdventure.S_RiderFile(2, 2)));
    }
}
