/*
 * Runs the main menu. At Awake, WNetriumMainMenu reads save flags from PlayerPrefs to unlock
 * riders and enable load buttons. Every button then goes through the string switch in Call, which
 * changes menus, sets the game mode, level, challenge target and scoreboard, picks a rider, plays
 * UI sounds and finally loads the level. WNetriumMainMenuAnim turns these choices into animator
 * triggers, integers and layer weights and fills the rider details panel. WNetriumMainMenuSettings
 * applies and saves volume, resolution, controller profile and frame rate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WNetriumMainMenuElements
{
    public WMenu title;
    public WMenu options;
    public WMenu adventure;
    public WMenu challenge;
    public WMenu riders;
    public WMenu credits;

    public WNetriumFile[] files;
}

[System.Serializable]
public class WNetriumMainMenuAnim
{
    public Animator animator;
    public WNetriumMainMenuRiderAnim riderDetails;

    /// <summary>
    /// The animator's Rider integer is the rider's position in the list passed in, which the menu
    /// gives as all riders rather than only unlocked ones, so animator states follow the order of
    /// riderData.riders.
    /// </summary>
    public void ChangeRider(List<WNetriumRiderDataRider> riders, WNetriumRiderDataRider rider)
    {
        // Animation changes.
        animator.SetInteger("Rider", riders.IndexOf(rider));
        Animate("Rider Name");
        Animate("Riders");

        // Character details UI change.
        riderDetails.name.text = rider.name;
        riderDetails.name.color = rider.colour;
        riderDetails.specialty.text = "Specialty: " + rider.specialty;
        riderDetails.symbol.sprite = rider.symbol;
        // The symbol is shown at half its sprite's texture size, so a 256x128 sprite gives a
        // 128x64 image.
        riderDetails.symbol.rectTransform.sizeDelta = rider.symbol.textureRect.size * 0.5f;
        riderDetails.symbol.color = rider.colour;

        // Each stat is already in the 0 to 1 range and goes straight into its bar's fill amount.
        riderDetails.speed.fillAmount = rider.speed;
        riderDetails.power.fillAmount = rider.power;
        riderDetails.tricks.fillAmount = rider.tricks;
        riderDetails.graffiti.fillAmount = rider.graffiti;
    }

    public void ChangeLevel(int level)
    {
        animator.SetInteger("Level", level);
    }

    public void Animate(string trig)
    {
        animator.SetTrigger("Triggers/" + trig);
    }

    /// <summary>
    /// Fades an animator layer's weight from its current value to weight over t seconds, with one
    /// step per physics step; for t = 0.5 and a 0.02 fixed step this takes about 26 steps.
    /// </summary>
    public IEnumerator WeightLerp(int layer, float weight, float t)
    {
        float startWeight = animator.GetLayerWeight(layer);

        // The loop steps by the fixed timestep and sets the exact target weight at the end. If t
        // is 0, elapsed/t is not a number until the final set.
        for (float elapsed = 0; elapsed <= t; elapsed += Time.fixedDeltaTime)
        {
            animator.SetLayerWeight(layer, Mathf.Lerp(startWeight, weight, elapsed / t));
            yield return new WaitForFixedUpdate();
        }

        animator.SetLayerWeight(layer, weight);
    }

    public void Levels(bool enabled)
    {
        // The layer weight is 1 when enabled is true and 0 when it is false, so the argument order
        // decides the visible state.
        animator.SetLayerWeight(1, WGame.BoolFork(enabled, 0.0f, 1.0f));
    }

    public void Riders(bool enabled)
    {
        riderDetails.parent.SetActive(enabled);
    }
}

[System.Serializable]
public class WNetriumMainMenuRiderAnim
{
    public GameObject parent;
    public Text name;
    public Text specialty;
    public Image symbol;
    public Image speed;
    public Image power;
    public Image tricks;
    public Image graffiti;
}

[System.Serializable]
public class WNetriumRiderDataRider
{
    public bool locked;
    public WRider prefab;
    public GameObject model;
    public GameObject menuIcon;
    public string name;
    //The colour of the text.
    public Color colour;
    //The small icon and big logo graphic for the character.
    public Sprite symbol;
    [Range(0.0f, 1.0f)]
    public float speed;
    [Range(0.0f, 1.0f)]
    public float power;
    [Range(0.0f, 1.0f)]
    public float tricks;
    [Range(0.0f, 1.0f)]
    public float graffiti;
    //Whatever special ability the character has.
    public string specialty;

    public WSoundEffect selectSound;
    public AudioSource audioSource;
}

[System.Serializable]
public class WNetriumMainMenuSettings
{
    public Slider resolution;
    public Slider volume;
    public Dropdown controllerProfile;
    public Dropdown targetFramerate;
    /// <summary>
    /// The dropdown's selected index picks the entry, so the dropdown's option order must match
    /// this array.
    /// </summary>
    public int[] framerates = new int[]{ 0, 60, 30 };

    public void LoadSettings()
    {
        // Disable resolution slider on Android.
        if (Application.platform != RuntimePlatform.Android)
        {
            // The slider stays visible only on Android; when it is hidden, LoadSettings also skips
            // applying the saved resolution.
            resolution.gameObject.SetActive(false);
        }

        // Get and set volume.
        if (PlayerPrefs.HasKey("Volume"))
        {
            // Each saved value is written into its control before the Change methods below apply
            // it; with no saved key the control keeps its inspector value.
            volume.value = PlayerPrefs.GetFloat("Volume");
        }
        if (PlayerPrefs.HasKey("Resolution"))
        {
            resolution.value = PlayerPrefs.GetFloat("Resolution");
        }
        if (PlayerPrefs.HasKey("Controller Profile"))
        {
            controllerProfile.value = PlayerPrefs.GetInt("Controller Profile");
        }
        if (PlayerPrefs.HasKey("Framerate"))
        {
            targetFramerate.value = PlayerPrefs.GetInt("Framerate");
        }

        // Applying runs after loading so that stored or default values all take effect; the
        // resolution, frame rate and profile methods also write their values back to PlayerPrefs.
        ChangeVolume(volume);
        if (resolution.gameObject.activeSelf)
        {
            ChangeResolution(resolution);
        }
        ChangeControllerProfile(controllerProfile);
        ChangeFramerate(targetFramerate);
    }

    public void ChangeVolume(Slider s)
    {
        WGame.game.sound.music.ChangeVolume(s.value);
    }

    public void ChangeResolution(Slider s)
    {
        // Maps the slider to between a quarter of the native size and the full native size. With a
        // 1920x1080 native resolution and a value of 0.5, the width is Lerp(480, 1920, 0.5) = 1200
        // and the height is Lerp(270, 1080, 0.5) = 675, in full screen. The int casts truncate.
        Screen.SetResolution(
            (int)Mathf.Lerp(WGame.nativeRes.width * 0.25f, WGame.nativeRes.width, s.value), 
            (int)Mathf.Lerp(WGame.nativeRes.height * 0.25f, WGame.nativeRes.height, s.value), 
            true
        );
        PlayerPrefs.SetFloat("Resolution", s.value);
    }

    public void ChangeFramerate(Dropdown d)
    {
        Application.targetFrameRate = framerates[d.value];
        // The dropdown index is saved rather than the frame rate, which is why LoadSettings reads
        // it back with GetInt into the dropdown.
        PlayerPrefs.SetInt("Framerate", d.value);
    }

    public void ChangeControllerProfile(Dropdown d)
    {
        // The dropdown index is cast straight to the enum, so the option order must follow the
        // enum's values.
        WInput.controllerProfile = (WInput.AndroidControllerProfile)d.value;
        PlayerPrefs.SetInt("Controller Profile", d.value);
    }
}

[System.Serializable]
public class WNetriumLevel
{
    public string sceneName;
    /// <summary>
    /// When set, SelectLevel replaces the current game mode with mode.
    /// </summary>
    public bool forceMode;
    public WGame.WGameMode mode;
}

[System.Serializable]
public class WNetriumFile
{
    public Button loadButton;
    public Image clearIndicator;
}

public class WNetriumMainMenu : MonoBehaviour
{
    // Reference to the game singleton.
    public WGame game;
    // Animation manager, of sorts.
    public WNetriumMainMenuAnim anim;
    // Settings UI.
    public WNetriumMainMenuSettings settings;
    // Data on each level.
    public WNetriumLevel[] levels;
    // Data on all riders.
    public WNetriumRiderData riderData;
    // The riders that are unlocked.
    List<WNetriumRiderDataRider> availableRiders;
    // Main menu UI elements.
    public WNetriumMainMenuElements menus;
    // Scoreboards.
    public WNetriumScoreboards scoreboards;

    // The currently active rider.
    public WRider rider;
    // The level we'll play.
    WNetriumLevel levelToLoad;
    // Index of the rider selected by cycling.
    int touchRider;

    /// <summary>
    /// Start runs after Awake, so Init has already unlocked riders and built availableRiders before
    /// the start case runs.
    /// </summary>
    void Start() { Call("start"); }

    void Awake() { Init(); }

    /// <summary>
    /// DataCheck runs first so that riders unlocked by save flags are not hidden. Locked riders
    /// have their model and menu icon turned off and are left out of availableRiders, whose order
    /// follows riderData.riders.
    /// </summary>
    void Init()
    {
        DataCheck();

        // Hide locked riders, collect the rest.
        availableRiders = new List<WNetriumRiderDataRider>();
        foreach (WNetriumRiderDataRider r in riderData.riders)
        {
            if (r.locked)
            {
                r.model.SetActive(false);
                r.menuIcon.SetActive(false);
            }
            else
            {
                availableRiders.Add(r);
            }
        }
    }

    public void Animate(string trig)
    {
        anim.Animate(trig);
    }

    /// <summary>
    /// Dispatches a menu command by name; unknown names do nothing. The game field is only assigned
    /// in the start case, so other cases that use it rely on start having run first. Several cases
    /// chain with goto case: c_50, for example, sets the target and scoreboard and then runs
    /// toRiders.
    /// </summary>
    public void Call(string call)
    {
        switch(call)
        {
            case "start":
            game = WGame.game;

            // Start menu music.
            Call("sound4");

            // Fade in title menu.
            menus.title.Open(false);

            // Start music.
            game.sound.music.Restart();

            // Set menu to last saved settings.
            settings.LoadSettings();
            break;

            case "quit":
            menus.title.Close();
            Application.Quit();
            break;

            case "backToMain":
            anim.Levels(false);
            WMenu.Back();
            break;

            case "back":
            WMenu.Back();
            break;

            case "toRiders":
            WMenu.ChangeMenu(menus.riders);
            anim.Riders(true);
            StartCoroutine(anim.WeightLerp(2, 1.0f, 0.5f));
            Call("sound2");
            break;

            case "mode_adventure":
            game.gameMode = WGame.WGameMode.adventure;
            // Adventure plays the game's episode level rather than an entry from levels.
            levelToLoad = WGame.game.episodeLevel;
            WMenu.ChangeMenu(menus.adventure);

            goto case "toLevels";

            case "mode_challenge":
            game.gameMode = WGame.WGameMode.challenge;
            // Picks levels[1]; if that entry has forceMode set, its mode replaces the challenge
            // mode set just above.
            SelectLevel(1);
            WMenu.ChangeMenu(menus.challenge);
            goto case "toLevels";

            case "mode_tutorial":
            game.gameMode = WGame.WGameMode.free;
            // The tutorial skips the level and rider menus: it always uses the first rider and
            // levels[0] and launches at once.
            rider = riderData.riders[0].prefab;
            SelectLevel(0);
            LaunchGame();
            break;

            case "mode_free":
            game.gameMode = WGame.WGameMode.free;
            // Free mode leaves levelToLoad as it was.
            goto case "toLevels";

            case "toLevels":
            anim.Levels(true);
            Animate("Levels");
            Call("sound2");
            break;

            case "backToLevel":
            StartCoroutine(anim.WeightLerp(2, 0.0f, 0.5f));
            anim.Riders(false);
            WMenu.Back();
            // Race is only entered through c_race, so backing out of the rider menu turns the mode
            // back into challenge.
            if (game.gameMode == WGame.WGameMode.race)
            {
                game.gameMode = WGame.WGameMode.challenge;
            }
            break;

            case "r_nat":
            // Maps a fixed entry of riderData.riders to its position in availableRiders, which is
            // what ChangeRider(int) indexes.
            ChangeRider(availableRiders.IndexOf(riderData.riders[0]));
            break;

            case "r_zinnie":
            ChangeRider(availableRiders.IndexOf(riderData.riders[1]));
            break;

            case "r_jae":
            ChangeRider(availableRiders.IndexOf(riderData.riders[2]));
            break;

            case "r_next":
            ChangeRider(false);
            break;

            case "r_prev":
            ChangeRider(true);
            break;

            case "c_25":
            // WNetriumChallenge.Init reads this static target in the level; each choice also picks
            // its own scoreboard, indexes 0 to 4 across the five options.
            WNetriumChallengeRules.challengeTargetStatic = 25;
            WScoreboard.scoreboard = scoreboards.scoreboards[0];
            goto case "toRiders";

            case "c_50":
            WNetriumChallengeRules.challengeTargetStatic = 50;
            WScoreboard.scoreboard = scoreboards.scoreboards[1];
            goto case "toRiders";

            case "c_100":
            WNetriumChallengeRules.challengeTargetStatic = 100;
            WScoreboard.scoreboard = scoreboards.scoreboards[2];
            goto case "toRiders";

            case "c_all":
            // -1 tells WNetriumChallenge.Init to count every spot in the scene.
            WNetriumChallengeRules.challengeTargetStatic = -1;
            WScoreboard.scoreboard = scoreboards.scoreboards[3];
            goto case "toRiders";

            case "c_race":
            // Race keeps whatever target was set before and only switches the mode and the
            // scoreboard.
            game.gameMode = WGame.WGameMode.race;
            WScoreboard.scoreboard = scoreboards.scoreboards[4];
            goto case "toRiders";

            // UI Sounds.
            case "sound1":
            // sound1 to sound4 play universalSounds entries 0 to 3.
            game.sound.PlaySound(game.sound.universalSounds.sounds[0]);
            break;

            case "sound2":
            game.sound.PlaySound(game.sound.universalSounds.sounds[1]);
            break;

            case "sound3":
            game.sound.PlaySound(game.sound.universalSounds.sounds[2]);
            break;

            case "sound4":
            game.sound.PlaySound(game.sound.universalSounds.sounds[3]);
            break;

            // Launches game.
            case "launch":
            // Launches with whichever rider and levelToLoad earlier commands left set.
            menus.riders.Close();
            LaunchGame();
            break;

            // Opens options menu
            case "options":
            WMenu.ChangeMenu(menus.options);
            break;

            // Opens credits
            case "credits":
            WMenu.ChangeMenu(menus.credits);
            break;
        }
    }

    public void ChangeVolume(Slider s)
    {
        settings.ChangeVolume(s);
    }

    public void ChangeResolution(Slider s)
    {
        settings.ChangeResolution(s);
    }

    public void ChangeFramerate(Dropdown d)
    {
        settings.ChangeFramerate(d);
    }

    public void ChangeControllerProfile(Dropdown d)
    {
        settings.ChangeControllerProfile(d);
    }

    public void LoadGame(int file)
    {
        // In debug mode the saved file index is left unchanged.
        if (!WGame.game.debug.debugMode) { WNetriumAdventure.gameFile = file; }
        WNetriumAdventure.newGame = false;

        // The rider comes from the index saved for this file; a missing key reads as 0, which is
        // the first rider.
        rider = riderData.riders[PlayerPrefs.GetInt(WNetriumAdventure.S_CurrentRider(file))].prefab;
        LaunchGame();
    }

    public void NewGame(int file)
    {
        if (!WGame.game.debug.debugMode) { WNetriumAdventure.gameFile = file; }
        WNetriumAdventure.newGame = true;

        rider = riderData.riders[0].prefab;
        game.rider = rider;
        // A new game always starts with the first rider and goes through the intro instead of
        // LaunchGame, so levelToLoad is not used here.
        WGame.game.LaunchIntro();
    }

    /// <summary>
    /// Both loops start at 1, so file slot 0 and rider 0 are never changed here, and rider 0 keeps
    /// its serialized locked flag. Load buttons are only switched off here, never back on.
    /// </summary>
    public void DataCheck()
    {
        // Allow loading game if there is a game file.
        for (int i = 1; i < menus.files.Length; i++)
        {
            if (PlayerPrefs.GetInt(WNetriumAdventure.S_GameFile(i)) != 1)
            {
                menus.files[i].loadButton.interactable = false;
            }

            // The clear indicator shows only when the boss flag for that file is 1.
            menus.files[i].clearIndicator.gameObject.SetActive(PlayerPrefs.GetInt(WNetriumAdventure.S_Boss(i)) == 1);
        }

        for (int i = 1; i < riderData.riders.Count; i++)
        {
            // A rider is unlocked when its flag is 1; any other value leaves its serialized locked
            // value as it is.
            if (PlayerPrefs.GetInt(WNetriumAdventure.S_RiderGame(i)) == 1)
            {
                riderData.riders[i].locked = false;
            }
        }
    }

    // Changes a menu.
    public void ChangeMenu(WMenu from, WMenu to)
    {
        from.Close();
        to.Open(false);
    }

    // Changes rider.
    public void ChangeRider(int r)
    {
        // r indexes availableRiders; the full rider list is copied so that the animator integer
        // uses positions in riderData.riders.
        rider = availableRiders[r].prefab;
        anim.ChangeRider(new List<WNetriumRiderDataRider>(riderData.riders), availableRiders[r]);
        WAudio.PlayInterruptible(availableRiders[r].selectSound, availableRiders[r].audioSource);
        Call("sound1");
    }

    // Cycles to the previous or next available rider.
    public void ChangeRider(bool prev)
    {
        // Only moves the event system's selection to an available rider's menu icon; this method
        // does not set rider itself.
        if (prev)
        {
            touchRider--;
        }
        else
        {
            touchRider++;
        }

        // Wrap around.
        if (touchRider < 0)
        {
            // Wraps both ways: with three riders, going back from 0 gives 2, and going forward
            // from 2 gives 0.
            touchRider = availableRiders.Count - 1;
        }
        else if (touchRider >= availableRiders.Count)
        {
            touchRider = 0;
        }

        menus.riders.eventSystem.SetSelectedGameObject(availableRiders[touchRider].menuIcon);
    }

    public void SelectLevel(int select)
    {
        levelToLoad = levels[select];
        if (levelToLoad.forceMode)
        {
            game.gameMode = levelToLoad.mode;
        }
    }

    // Okay, let's go!
    public void LaunchGame()
    {
        // The rider is handed to the game before the level loads.
        game.rider = rider;
        game.LoadLevel(levelToLoad, true);
    }
}
