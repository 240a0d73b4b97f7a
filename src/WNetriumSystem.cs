/*
 * Runs one player's session. PreInit checks the audio, graffiti and input parts; when all are
 * present, Init sets up input and fog and keeps only the mode component matching the game mode.
 * PlayerInit wires rider, cameras and graffiti, sets the clock from time and starts play at once
 * or after a countdown. From GameStart, FixedUpdate drains remainingTime while rider events feed
 * score, time bonuses and the HUD, gated by the flags in state. TimeOver, GameOver and SlowTime
 * end the run, and Call turns menu strings into pause, retry, save and scene changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class WNetriumSystem : MonoBehaviour
{
    public WGame game;
    public WRider rider;
    public WNetriumSystemCameras cameras;
    public RiderInput input;
    public WNetriumSystemTouchInput touchInput;
    public WNetriumSystemAudio sound;
    public WGraffiti graffiti;
    public WNetriumGameState state;
    public WRiderHUD HUD;
    public WNetriumScoring scoring;
    public WRiderTrick[] universalTricks;
    public GameObject[] effects;
    public WNetriumSystemUI ui;
    public WNetriumSystemAnim anim;

    public WNetriumAdventure adventure;
    public WNetriumChallenge challenge;
    public WNetriumRace race;

    /// <summary>
    /// score is the real total; scoreDisplay trails behind it and is stepped toward it each frame
    /// by UpdateScoreDisplay.
    /// </summary>
    public int score;
    int scoreDisplay;
    /// <summary>
    /// Seconds left, counted down in FixedUpdate and capped at time by AddTime.
    /// </summary>
    public float remainingTime;
    float timeDisplay;

    /// <summary>
    /// Set by PreInit. False means the system deactivated itself and PlayerInit is not to be
    /// called.
    /// </summary>
    [HideInInspector]
    public bool allOK;

    void Init()
    {
        touchInput.Init(input);
        input.Init(game);
        FogInit(fogColour, false);

        // Only the current mode's component survives. Once destroyed, the others compare false
        // under Unity's null check, which GameStart and TimeOver use to choose between race and
        // challenge.
        if(WGame.game.gameMode == WGame.WGameMode.adventure)
        {
            adventure.Init();
        }
        else
        {
            Destroy(adventure.gameObject);
        }

        if(WGame.game.gameMode == WGame.WGameMode.challenge)
        {
            challenge.Init();
        }
        else
        {
            Destroy(challenge.gameObject);
        }

        if(WGame.game.gameMode == WGame.WGameMode.race)
        {
            race.Init();
        }
        else
        {
            Destroy(race.gameObject);
        }
    }

    public void PreInit()
    {
        game = WGame.game;

        bool audioOK = sound.physics != null;
        bool graffitiOK = graffiti != null;
        bool inputOK = input != null;

        if(!audioOK)
        {
            Debug.LogError("Some audio components missing.");
        }

        if(!graffitiOK)
        {
            Debug.LogError("Graffiti controller missing.");
        }

        if(!inputOK)
        {
            Debug.LogError("No input controller.");
        }

        // Init runs only when all three parts exist; otherwise the whole object is deactivated and
        // nothing else is set up.
        allOK = inputOK && audioOK && graffitiOK;

        if(allOK)
        {
            Init();
        }
        else
        {
            Debug.LogError("Scene system not initialised properly. Disabling.");
            gameObject.SetActive(false);
        }
    }

    #region Player
    /// <summary>
    /// Wires the rider into cameras, audio and graffiti, then starts the clock at time and places
    /// the rider at the start point. Call it after PreInit reports allOK.
    /// </summary>
    public void PlayerInit(WNetriumStartPoint startPoint)
    {
        graffiti.rider = rider;
        rider.system = this;
        cameras.riderCam.orbit.target = rider.anim.orbitTarget;

		rider.PreInit();

		rider.anim.Shade(RenderSettings.fogColor, false);
        sound.physics.sources = rider.sound.sources;
        rider.anim.uveyes.baseTarget = cameras.eyeTarget;

        baseHealth = rider.state.health;

        graffiti.baseSpeed = rider.handling.tagging.speedFactor;
        graffiti.anim.rider = rider.anim.model;
        graffiti.anim.can = rider.anim.sprayCan;
        graffiti.anim.spine = rider.anim.spine;
        graffiti.anim.canPress = rider.anim.canPress;
        graffiti.sound.can = sound.physics.sources.can;
        graffiti.Init();

        WGame.EnableMouse(false);

        if(WGame.game.gameMode == WGame.WGameMode.adventure)
        {
            // Adventure mode swaps in the adventure's own pause menu.
            ui.pauseMenu = adventure.ui.pauseMenu;
        }

        // Copied after PreInit, so in a race the clock starts from the base time that race.Init
        // set.
        remainingTime = time;
        HUD.UpdateTime(remainingTime);
        rider.StartPoint(startPoint);

        // -1 (the network spawn's online marker, or adventure's: no clock) skips the 2 second countdown.
        if(time == -1f)
        {
            GameStart();
        }
        else
        {
            StartCoroutine(PlayCountdown(startPoint));
        }
    }

    /// <summary>
    /// Repeats PlayerInit's wiring, but leaves the clock, score, pause menu and mouse untouched and
    /// runs no countdown or GameStart.
    /// </summary>
    public void PlayerReinit(WNetriumStartPoint startPoint)
    {
        graffiti.rider = rider;
        rider.system = this;
        cameras.riderCam.orbit.target = rider.anim.orbitTarget;

		rider.PreInit();

		rider.anim.Shade(RenderSettings.fogColor, false);
        sound.physics.sources = rider.sound.sources;
        rider.anim.uveyes.baseTarget = cameras.eyeTarget;

        baseHealth = rider.state.health;

        graffiti.baseSpeed = rider.handling.tagging.speedFactor;
        graffiti.anim.rider = rider.anim.model;
        graffiti.anim.can = rider.anim.sprayCan;
        graffiti.anim.spine = rider.anim.spine;
        graffiti.anim.canPress = rider.anim.canPress;
        graffiti.sound.can = sound.physics.sources.can;
        graffiti.Init();

        rider.StartPoint(startPoint);
    }
    #endregion

    #region Shader
    public bool overrideShading;
    public Color fogColour;
    public Color outlineColour;

    void OverrideFog(Color colour)
    {
        FogInit(colour, true);
    }

    /// <summary>
    /// With overrideShading off this does nothing. With it on, it sets the fog colour and writes
    /// outlineColour, not the given colour, into _RampAlbedo on every material of every scene
    /// renderer. Renderer.materials returns per-renderer instances, so shared material assets keep
    /// their values.
    /// </summary>
    void FogInit(Color colour, bool force = false)
    {
        if(overrideShading)
        {
            RenderSettings.fogColor = colour;

            Renderer[] renderers = FindObjectsOfType<Renderer>();
            List<Material> materials = new List<Material>();

            foreach(Renderer rend in renderers)
            {
                materials.AddRange(rend.materials);
            }

            foreach(Material mat in materials)
            {
                mat.SetColor("_RampAlbedo", outlineColour);
            }
        }
    }
    #endregion

    void Update()
    {
        InputUpdate();
    }

    void InputUpdate()
    {
        // Pausing is ignored while canPause is false, which covers the countdown, online play,
        // time over and SlowTime.
        if(input.pause.WasPressed() && state.canPause)
        {
            Pause();
        }
    }

    /// <summary>
    /// Length of the clock in seconds and the cap AddTime clamps to. At -1 there is no clock:
    /// remainingTime starts below zero, so neither FixedUpdate nor AddTime acts.
    /// </summary>
    public float time = 60f;
    /// <summary>
    /// Set by GameStart to let FixedUpdate drain the clock; cleared during the countdown and by
    /// ChallengeFinish.
    /// </summary>
    bool countdown;

    /// <summary>
    /// Locks input, pausing and scoring for 2 seconds while the start point animates; scoring is
    /// then given back as it was.
    /// </summary>
    IEnumerator PlayCountdown(WNetriumStartPoint startPoint)
    {
        startPoint.Animate();

        state.canPause = false;
        bool couldScore = state.canScore;
        state.canScore = false;

        rider.EnableInput(false);

        countdown = false;

        // A scaled wait, so it stretches while timeScale is below 1.
        yield return new WaitForSeconds(2f);
        state.canScore = couldScore;

        GameStart();
    }

    void GameStart()
    {
        rider.EnableInput(true);
        countdown = true;
        
        // Online sessions cannot pause from here on.
        state.canPause = !state.online;

        // race is tested first, so challenge.Begin runs only when the race component is gone;
        // adventure has nothing to begin here.
        if(race)
        {
            race.Begin();
        }
        else if(challenge)
        {
            challenge.Begin();
        }
    }

    /// <summary>
    /// Ends a challenge without TimeOver's screens. It stops the clock, pausing, scoring and
    /// graffiti, makes the rider invulnerable and ends its combo.
    /// </summary>
    public void ChallengeFinish()
    {
        graffiti.gameObject.SetActive(false);

        countdown = false;
        state.canPause = false;
        state.canScore = false;

        rider.state.invulnerable = true;
        rider.EndCombo(true);
    }
    
    #region HUD
    public void Hud(bool toggle)
    {
        HUD.trick.text = string.Empty;
        HUD.Enable(toggle);
    }

    public void Trick(int t, string prefix = "")
    {
        // Indexes past the end of universalTricks are ignored. utr_wallride (0) and utr_180 (1)
        // are index constants for this.
        if(t < universalTricks.Length)
        {
            Trick(universalTricks[t], prefix);
        }
    }

    public void Trick(WRiderTrick trick, string prefix = "", bool noPoints = false)
    {
        string display = trick.name;

        // Joins prefix and name with a space, so "Switch" and "180" give "Switch 180"; an empty
        // name gives just "Switch".
        if(prefix != string.Empty)
        {
            if(display == string.Empty)
            {
                display = prefix;
            }
            else
            {
                display = prefix + " " + display;
            }
        }

        if(WGame.game.gameMode == WGame.WGameMode.adventure)
        {
            // In adventure mode the caller's noPoints is replaced: points show only while a
            // mission is active.
            noPoints = adventure.currentMission == null;
        }

        HUD.Trick(display, noPoints);
    }

    public void InCombo(int points)
    {
        // Only shows the combo's running points; nothing is added to score until EndCombo.
        if(state.canScore)
        {
            HUD.UpdateAddedScore(points);
        }
    }

    public void EndCombo(int points)
    {
        if(state.canScore)
        {
            AddScore(points);
            // Time bonus from combo (0, 8, 8000): 4000 points give Lerp(0, 8, 0.5) = 4 seconds,
            // and 8000 or more give 8 because Lerp clamps.
            AddTime(Mathf.Lerp(scoring.timeBonuses.combo.x, scoring.timeBonuses.combo.y, points / scoring.timeBonuses.combo.z));
        }
    }

    public void AddScore(int points)
    {
        if(state.canScore)
        {
            score += points;
            
            // Each call starts another display coroutine. They all step the same scoreDisplay and
            // stop once it matches score, so overlapping runs only make the count faster.
            StartCoroutine(UpdateScoreDisplay(12f));
        }
    }

    public IEnumerator UpdateScoreDisplay(float delta=12f)
    {
        while(scoreDisplay != score)
        {
            // Moves up to delta per frame: with delta 12, going from 0 to 100 takes nine frames
            // (12, 24 ... 96, then 100).
            scoreDisplay = (int)Mathf.MoveTowards(scoreDisplay, score, delta);
            HUD.UpdateScore(scoreDisplay);

            yield return new WaitForEndOfFrame();
        }
    }

    public void EnableScore(bool enable)
    {
        // ResetScore runs first, so scoring restarts from zero whichever way it is switched.
        ResetScore();
        adventure.system.HUD.elements.Enable(true, false, enable, true, true);
        adventure.system.state.canScore = enable;
    }

    public void ResetScore()
    {
        rider.state.comboScore = 0;
        // EndCombo(0) adds no points and, with combo x at 0, no time; it acts only while canScore
        // is true.
        EndCombo(0);
        HUD.Land();
        HUD.addedScore.text = string.Empty;

        score = 0;
        // scoreDisplay is zeroed too, so a display coroutine still running sees it equal to score
        // and stops.
        scoreDisplay = 0;

        HUD.UpdateScore(0);
    }

    public void AddTime(float t)
    {
        // Bonuses are ignored once the clock is at or below zero, that is, after TimeOver or when
        // time is -1.
        if(remainingTime > 0)
        {
            remainingTime += t;
            // With time 60 and 55 left, adding 10 leaves 60; the HUD is still sent the full bonus
            // t.
            remainingTime = Mathf.Clamp(remainingTime, 0f, time);
            HUD.AddTime(t);
            HUD.UpdateTime(remainingTime);
        }
    }

    void FixedUpdate()
    {
        // Runs on the fixed step, so the clock halts whenever timeScale is 0.
        if(countdown && remainingTime > 0)
        {
            Countdown();
        }
    }

    void Countdown()
    {
        remainingTime -= Time.fixedDeltaTime;

        if(remainingTime <= 0)
        {
            // TimeOver sets remainingTime to 0, which stops FixedUpdate calling this again.
            TimeOver();
        }

        // Debug shortcut: with debug mode on, L ends the run early.
        if(game.debug.debugMode && Input.GetKeyDown(KeyCode.L))
        {
            TimeOver();
        }

        HUD.UpdateTime(remainingTime);
    }

    public void TimeOver()
    {
        state.canPause = false;
        state.canScore = false;

        graffiti.gameObject.SetActive(false);

        remainingTime = 0f;

        rider.state.invulnerable = true;
        rider.EndCombo(true);

        ui.timeUp.Open();

        // Race hands over to its results screen and challenge goes to GameOver; in adventure, the
        // time-up UI is all that happens.
        if(race)
        {
            race.TimeOver();
        }
        else if(challenge)
        {
            GameOver();
        }
    }

    public void Land()
    {
        HUD.Land();

        StartCoroutine(UpdateScoreDisplay(12f));

        // Mission landing rules run only in adventure mode with a mission active.
        if(WGame.game.gameMode == WGame.WGameMode.adventure && adventure.currentMission != null)
        {
            adventure.currentMission.Land();
        }
    }

    public void Tag(WGraffitiSpot spot)
    {
        // pattern.value sets the grade: 3 or more is a piece, 2 a throwup and 1 a tag, worth
        // graffiti z, y or x seconds (10, 4, 2 by default). Any other value scores nothing but
        // still reaches the mode handling and the voice line.
        if(spot.pattern.value >= 3)
        {
            spot.pattern.state = GraffitiSpotBar.GraffitiState.piece;
            AddScore(scoring.pointValues.piece);
            AddTime(scoring.timeBonuses.graffiti.z);
        }
        else if(spot.pattern.value == 2)
        {
            spot.pattern.state = GraffitiSpotBar.GraffitiState.throwup;
            AddScore(scoring.pointValues.throwup);
            AddTime(scoring.timeBonuses.graffiti.y);
        }
        else if(spot.pattern.value == 1)
        {
            spot.pattern.state = GraffitiSpotBar.GraffitiState.tag;
            AddScore(scoring.pointValues.tag);
            AddTime(scoring.timeBonuses.graffiti.x);
            // Only tag-grade spots are added to spotsDone.
            graffiti.spotsDone.Add(spot);
        }

        if(WGame.game.gameMode == WGame.WGameMode.adventure)
        {
            if(adventure.currentMission != null)
            {
                // A spot in the active mission's list is cleared there; any other spot goes to the
                // adventure's general tag handling.
                if(adventure.currentMission.spots.Contains(spot))
                {
                    adventure.currentMission.Clear(spot);
                }
                else
                {
                    adventure.Tag(spot);
                }
            }
            else
            {
                adventure.Tag(spot);
            }
        }

        if(WGame.game.gameMode == WGame.WGameMode.challenge)
        {
            challenge.Tag();
        }

        rider.sound.voice.Voice(rider.sound.voice.tag);
    }

    public void Speed(float speed)
    {
        // Scales speed before display: 20 becomes 20 / 4 × 3.6 = 18.
        HUD.Speed(speed / 4f * 3.6f);
    }

    public void Dash(float voltage, float energy, float sThreshold)
    {
        HUD.Energy(voltage, energy * voltage, sThreshold);
    }

    public void Effect(int effect, Vector3 pos, Quaternion rot)
    {
        Instantiate(effects[effect], pos, rot);
    }

    public void Damage(float health)
    {
        // Health arrives on a 0–100 scale and is passed as a fraction, so 40 becomes 0.4.
        HUD.UpdateHealth(health / 100f);

        // Any damage fails the active mission when its failure rules include wasDamaged.
        if(adventure.currentMission != null && adventure.currentMission.failIf.wasDamaged)
        {
            adventure.currentMission.Fail();
        }
    }

    public void Heal(float health)
    {
        HUD.UpdateHealth(health / 100f);
    }
    #endregion

    public void Pause()
    {
        // Each call flips the state, so this one method both pauses and resumes.
        bool pause = !state.pause;
        state.pause = pause;

        Time.timeScale = WGame.BoolFork(pause, 1f, 0f);

        rider.Pause(pause);

        if(pause)
        {
            ui.pauseBG.Open();
            ui.pauseMenu.Open();
            anim.Action("Pause");
        }
        else
        {
            ui.pauseBG.Close(true);
            ui.pauseMenu.Close();
        }

        WGame.EnableMouse(pause);
    }

    /// <summary>
    /// Menu buttons send these strings; strings with no case do nothing.
    /// </summary>
    public void Call(string call)
    {
        switch(call)
        {
            case "pause_continue":
                Pause();
                break;
            case "pause_retry":
                Retry(true);
                break;
            case "pause_retryMission":
                adventure.RetryMission();
                break;
            case "pause_missions":
                WMenu.ChangeMenu(adventure.ui.missionsMenu);
                break;
            case "missions_back":
                adventure.missionInterface.Scroll(0, 1);
                WMenu.Back();
                break;
            case "pause_menu":
                // Pause() flips the paused state back before loading, and clearing canPause blocks
                // a new pause while the scene changes.
                Pause();
                state.canPause = false;
                game.LoadScene("mainMenu", true);
                break;
            case "pause_quit":
                Pause();
                Application.Quit();
                break;
            case "pause_savemenu1":
                WMenu.ChangeMenu(adventure.ui.saveMenu1);
                break;
            case "pause_savemenu2":
                WMenu.ChangeMenu(adventure.ui.saveMenu2);
                break;
            case "back":
                WMenu.Back();
                break;
            case "savemenu1_save":
                adventure.SaveProgress(WNetriumAdventure.gameFile);
                Pause();
                state.canPause = false;
                game.LoadScene("mainMenu", true);
                break;
            case "savemenu2_save":
                adventure.SaveProgress(WNetriumAdventure.gameFile);
                Application.Quit();
                break;
            case "save":
                adventure.SaveProgress(WNetriumAdventure.gameFile);
                break;
            case "gameo_retry":
                ui.gameOver.Close(true);
                state.canPause = true;
                game.sound.music.Restart();
                Retry();
                break;
            case "gameo_menu":
                ui.gameOver.Close(true);
                game.LoadScene("mainMenu", true);
                break;
            case "timeo_retry":
                state.canPause = true;
                game.sound.music.Restart();
                Retry();
                break;
            case "timeo_menu":
                game.LoadScene("mainMenu", true);
                break;
            case "sound1":
                game.sound.PlaySound(game.sound.universalSounds.sounds[0]);
                break;
        }
    }

    public void Retry(bool fromPause = false)
    {
        // From the pause menu, the game is unpaused before the level reloads.
        if(fromPause)
        {
            Pause();
        }

        game.ReloadLevel();
    }

    public void GameOver()
    {
        rider.EnableInput(false);
        rider.state.invulnerable = true;
        game.sound.music.Stop();

        graffiti.gameObject.SetActive(false);

        // Waits one second, slows time to a stop over one more, then opens the game-over screen.
        SlowTime(1f, 1f, true);

        if(WGame.game.gameMode == WGame.WGameMode.adventure)
        {
            // Adventure progress is saved even on a game over.
            adventure.SaveProgress(WNetriumAdventure.gameFile);
        }
    }

    public void SlowTime(float after, float over, bool gameOver=false)
    {
        // The extra false only selects the coroutine overload below; that parameter is never read.
        StartCoroutine(SlowTime(after, over, gameOver, false));
    }
    
    IEnumerator SlowTime(float after, float over, bool gameOver, bool dummy)
    {
        state.canPause = false;

        // This delay is in scaled time.
        yield return new WaitForSeconds(after);

        float t = 1f;

        while(t > 0)
        {
            Time.timeScale = t;

            yield return null;

            // Steps by unscaled time divided by over, so the ramp takes about over real seconds
            // however low timeScale has fallen. At 60 frames a second with over 2, t drops about
            // 0.0083 per frame.
            t -= Time.unscaledDeltaTime / over;
        }

        // Ends at exactly 0, which freezes FixedUpdate and the clock; the rider's sound and input
        // are then stopped as well.
        Time.timeScale = 0f;
        rider.sound.Pause(true);

        if(gameOver)
        {
            ui.gameOver.Open();
            anim.Action("Game Over");
        }

        rider.EnableInput(false);
    }

    [HideInInspector]
	public readonly int utr_wallride = 0;
    [HideInInspector]
    public readonly int utr_180 = 1;

    [HideInInspector]
    public readonly int fx_leaves;

    [HideInInspector]
    public float baseHealth;
}

[System.Serializable]
public class WNetriumSystemAudio
{
    public WRiderAudio physics;
}

[System.Serializable]
public class WNetriumScoring
{
    public WNetriumPointValues pointValues;
    public WNetriumTimeValues timeBonuses;
}

[System.Serializable]
public class WNetriumPointValues
{
    public int airTrick1;
    public int airTrick2;
    public int airTrick3;
    public int grind;
    public int wallride;

    public int tag, throwup, piece;
    public int tag2, throwup2, piece2;

    public int unfinishedSpotPenalty;

    public int mission;
    public int healthBonus;
}

[System.Serializable]
public class WNetriumTimeValues
{
    /// <summary>
    /// x and y are the smallest and largest combo time bonus in seconds, and z is the combo points
    /// that reach y, as EndCombo uses them.
    /// </summary>
    public Vector3 combo = new Vector3(0f, 8f, 8000f);
    public float mission = 10f;
    public float missionTrigger = 3f;
    /// <summary>
    /// Seconds that Tag adds for a tag, throwup and piece, in x, y and z.
    /// </summary>
    public Vector3 graffiti = new Vector3(2f, 4f, 10f);
}

[System.Serializable]
public class WNetriumGameState
{
    /// <summary>
    /// Set for network spawns, which makes GameStart leave canPause false.
    /// </summary>
    public bool online;
    public int playerNum;
    
	public bool pause;

    /// <summary>
    /// Both start true, and TimeOver and ChallengeFinish clear both. The countdown, online play and
    /// SlowTime also clear canPause.
    /// </summary>
    public bool canPause = true;
    public bool canScore = true;
}
