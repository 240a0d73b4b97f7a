/*
 * Runs a level's adventure mode. Init gathers every mission and graffiti spot in the scene, wipes
 * or restores saved progress in PlayerPrefs, and builds a mission menu sorted by price. A mission
 * goes from menu selection (SelectMission) to launch (LaunchMission, with an optional intro
 * dialogue and teleport) to clearing (MissionClear, with an optional end dialogue). Clearing
 * awards clear points, rebuilds the menu and checks for all-clear; tagging a spot also adds
 * points. Save keys use each mission's and spot's index in the name-sorted lists, so MissionsInit
 * and SpotsInit must run before any load, save or erase. Serializable helper classes hold the
 * scrolling mission list, HUD cues, menus and rider switching, and WNetriumBoss is a mission whose
 * boss object is shown only while launched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Init is an ordinary public method, not a Unity message, so something else must call it once the
/// scene is ready.
/// </summary>
public class WNetriumAdventure : MonoBehaviour {

    public WNetriumSystem system;
    public WNetriumAdventureHUD HUD;
    public WNetriumMission currentMission;
    public WNetriumMission lastMission;
    /// <summary>
    /// Rebuilt by MissionsInit and sorted by name; a mission's index here is part of its save key,
    /// so adding or renaming missions shifts which saved entry each one reads.
    /// </summary>
    public List<WNetriumMission> missions;
    /// <summary>
    /// Filled on load and on a mission's first clear; its count against missions decides the
    /// all-missions-clear cue.
    /// </summary>
    public List<WNetriumMission> clearedMissions;
    /// <summary>
    /// A copy of the list given to ListMissions, sorted by price, so a menu entry's index here
    /// matches its position in the list.
    /// </summary>
    [HideInInspector] public List<WNetriumMission> missionsOrdered;
    public WNetriumBoss boss;
    /// <summary>
    /// Holds only spots that no other spot lists in linkedTo; the index here keys the spot's save
    /// data.
    /// </summary>
    public List<WGraffitiSpot> spots;
    public List<WGraffitiSpot> clearedSpots;
    public WNetriumAdventureMissions missionInterface;
    public WNetriumAdventureUI ui;
    public WNetriumAdventureRiderInterface riderInterface;
    /// <summary>
    /// Save slot number shared by every per-file key.
    /// </summary>
    public static int gameFile;
    /// <summary>
    /// When set, Init skips loading; SaveProgress clears it.
    /// </summary>
    public static bool newGame;
    /// <summary>
    /// Count of NewMissions calls since the last menu rebuild; the HUD cue fires only on the first.
    /// </summary>
    int newMissions;
    
    static Dictionary<string, int> mc;

    /// <summary>
    /// Order matters: missions, spots and the boss must be found before erase or load because keys
    /// use list indices, and riders are set up after loading because loading can unlock them. The
    /// first ListMissions is quiet.
    /// </summary>
    public void Init() {
        MissionsInit();
        SpotsInit();
        // The debug erase runs before loading, so a load that follows reads only PlayerPrefs
        // defaults (0), which leaves everything uncleared.
        if (WGame.game.debug.eraseProgress) EraseProgress(gameFile);
        if (!newGame) LoadProgress(gameFile);
        RidersInit();
        ListSpots();
        ListMissions(missions, true);

        List<WNetriumMission> startMissions = new List<WNetriumMission>();

        // Each mission gets its back-reference to this adventure before its own Init runs.
        foreach (WNetriumMission m in missions) {
            m.adventure = this;
            m.Init();
            if (m.launchAtStart) startMissions.Add(m);
        }

        // Only the first launch-at-start mission, in name order, decides where the rider starts.
        // The teleport waits a frame, for PlayerInit to bind the rider (WRider.Init) and place it.
        if (startMissions.Count > 0) StartCoroutine(TeleportAtStart(startMissions[0].transform.position));
    }

    IEnumerator TeleportAtStart(Vector3 to) {
        yield return null;
        system.rider.Teleport(to);
    }

    /// <summary>
    /// The arrow is re-aimed every frame. The list scrolls only while the missions menu is the
    /// current menu.
    /// </summary>
    void Update() {
        HUD.UpdateArrow();
        if (WMenu.currentMenu == ui.missionsMenu) {
            missionInterface.Update(missions.Count);
        }
    }

    /// <summary>
    /// A spot counts once; repeated tags of a cleared spot do nothing. The 10 points awarded match
    /// the 10 per active spot in GetTotalClearPoints, and the menu is rebuilt because the new
    /// points can unlock missions.
    /// </summary>
    public void Tag(WGraffitiSpot spot) {
        if (!clearedSpots.Contains(spot)) {
            clearedSpots.Add(spot);
            HUD.spotCounter.text = clearedSpots.Count.ToString() + "/" + spots.Count;
            HUD.Action("Spot");
            missionInterface.clearPoints += 10;
            // Only the points total is checked here; tagging can't clear a mission.
            AllClearCheck(true);
            ListSpots();
            ListMissions(missions);
        }
    }

    /// <summary>
    /// Rebuilds the available-rider list from the unlocked riders. Switch points are searched for
    /// only when none are assigned, and they are shown only when more than one rider is available,
    /// e.g. with a single unlocked rider every switch point is hidden.
    /// </summary>
    void RidersInit() {
        riderInterface.availableRiders = riderInterface.GetRiders();

        if (riderInterface.switchPoints.Count == 0) riderInterface.switchPoints = new List<WNetriumSwitchPoint>(FindObjectsOfType<WNetriumSwitchPoint>());

        foreach (WNetriumSwitchPoint s in riderInterface.switchPoints) {
            s.gameObject.SetActive(riderInterface.availableRiders.Count > 1);
        }
    }

    /// <summary>
    /// Finds every mission and the boss. Missions are sorted by name so their save indices stay
    /// stable whatever order FindObjectsOfType returns.
    /// </summary>
    void MissionsInit() {
        missions = new List<WNetriumMission>(FindObjectsOfType<WNetriumMission>());
        boss = FindObjectOfType<WNetriumBoss>();
        missions.Sort(ByName);

        // Debug mode makes every mission free and removes its prerequisites.
        if (WGame.game.debug.debugMode) foreach (WNetriumMission m in missions) {
            m.price = 0;
            m.require = new WNetriumMission[0];
        }

        system.HUD.elements.Enable(true, false, false, true, true);
        // Scoring stays off outside missions; DoLaunchMission turns it on and DoMissionClear turns
        // it off.
        system.state.canScore = false;
        // Adventure has no clock: a time of -1 hides it and never runs out (nor counts down at start).
        system.time = -1f;
    }

    /// <summary>
    /// Each spot named in another spot's linkedTo is dropped, so a linked group counts as one spot.
    /// The loop walks a copy because removing from spots while enumerating it would throw.
    /// </summary>
    void SpotsInit() {
        spots = new List<WGraffitiSpot>(FindObjectsOfType<WGraffitiSpot>());

        //get rid of linked spots
        List<WGraffitiSpot> spotsCopy = new List<WGraffitiSpot>(spots);
        foreach (WGraffitiSpot s in spotsCopy) {
            foreach (WGraffitiSpot ls in s.linkedTo) {
                if (spots.Contains(ls)) spots.Remove(ls);
            }
        }

        // Sorting after the removal keeps the surviving spots' indices, and so their save keys,
        // fixed.
        spots.Sort(ByName);
    }

    int ByName(WGraffitiSpot s1, WGraffitiSpot s2) {
        return s1.name.CompareTo(s2.name);
    }

    int ByName(WNetriumMission m1, WNetriumMission m2) {
        return m1.name.CompareTo(m2.name);
    }

    public void ListSpots() {
        missionInterface.spotCounter.text = clearedSpots.Count.ToString() + " / " + spots.Count.ToString();
    }

    /// <summary>
    /// Re-runs every mission's LockCheck against the current clear points, passing quiet through.
    /// It then destroys the old menu entries and builds new ones in price order, resets the
    /// new-mission counter and refreshes the counters. The total uses the full missions and spots
    /// lists, whatever list is passed in.
    /// </summary>
    public void ListMissions(List<WNetriumMission> ms, bool quiet = false) {
        //lock checks
        foreach (WNetriumMission m in ms) m.LockCheck(missionInterface.clearPoints, quiet);

        // Sorting a copy leaves missions in the name order that save keys depend on.
        missionsOrdered = new List<WNetriumMission>(ms);
        missionsOrdered.Sort(missionInterface.ByPrice);

        //clear active list
        foreach (GameObject o in missionInterface.listItems) Destroy(o);
        foreach (GameObject o in missionInterface.listItemScores) Destroy(o);
        missionInterface.listItems.Clear();
        missionInterface.listItemScores.Clear();
        //make list
        for (int i = 0; i < missionsOrdered.Count; i++) MakeListItem(missionsOrdered[i], i);

        // Once cleared, the next NewMissions call plays the HUD cue again.
        ResetNewMissionCounter();

        //text counter
        missionInterface.clearPointCounter.text = missionInterface.clearPoints.ToString() + " / " + missionInterface.GetTotalClearPoints(missions, spots).ToString();
        missionInterface.missionCounter.text = clearedMissions.Count.ToString() + " / " + missions.Count.ToString();
        // With sel 0 the lerp factor is 0, so the list returns to the top.
        missionInterface.Scroll(0, 1);
    }

    /// <summary>
    /// Creates a title entry (the done prefab for cleared missions) and a score text under the list
    /// parent. The prefab must carry Text, Button and EventTrigger components. Each selection and
    /// cancel listener captures its own mission.
    /// </summary>
    public void MakeListItem(WNetriumMission m, int i) {
        GameObject o;
        if (!m.cleared) o = Instantiate(missionInterface.listItemPrefab, missionInterface.missionListParent.transform);
        else o = Instantiate(missionInterface.listItemPrefabDone, missionInterface.missionListParent.transform);
        Text t = Instantiate(missionInterface.listItemPrefabScore, missionInterface.missionListParent.transform);

        // Entries stack 25 units apart, e.g. index 3 sits at y = -75; the same spacing is
        // listItemPrefabHeight in the scroll code.
        o.transform.localPosition = Vector3.down * 25f * i;

        //set title and onclick event
        o.GetComponent<Text>().text = m.title;
        o.GetComponent<Button>().onClick.AddListener(() => SelectMission(m));

        //set score stuff
        t.transform.localPosition = Vector3.down * 25f * i;
        t.text = m.clearPoints.ToString();
        // Zero or negative points leave the score column blank.
        if (m.clearPoints <= 0) t.text = string.Empty;
        // A locked entry hides its title and can't be clicked. Its score text shows the price when
        // it has no prerequisites or all of them are cleared, and "????" otherwise.
        if (m.locked) {
            o.GetComponent<Text>().text = "????";
            o.GetComponent<Button>().interactable = false;

            if (m.require.Length > 0) {
                bool reqAllClear = true;
                foreach (WNetriumMission r in m.require) if (!r.cleared) reqAllClear = false;
                if (reqAllClear) t.text = "unlock at " + m.price;
                else t.text = "????";
            } else {
                t.text = "unlock at " + m.price;
            }

            // Dims locked score text to 75% alpha, keeping its colour.
            t.color = new Color(t.color.r, t.color.g, t.color.b, 0.75f);
        }

        EventTrigger.Entry selectEntry = new EventTrigger.Entry();
        selectEntry.eventID = EventTriggerType.Select;
        selectEntry.callback.AddListener((a) => missionInterface.OnSelectInList(this, m));

        EventTrigger.Entry cancelEntry = new EventTrigger.Entry();
        cancelEntry.eventID = EventTriggerType.Cancel;
        cancelEntry.callback.AddListener((a) => system.Call("missions_back"));

        o.GetComponent<EventTrigger>().triggers.Add(selectEntry);
        o.GetComponent<EventTrigger>().triggers.Add(cancelEntry);

        missionInterface.listItems.Add(o);
        missionInterface.listItemScores.Add(t.gameObject);

        // The first entry becomes the menu's first selection only when it is unlocked; otherwise
        // firstSelected keeps whatever it held before.
        if (i == 0 && !m.locked) {
            ui.missionsMenu.firstSelected = o;
        }
    }

    /// <summary>
    /// Resets and enables the chosen mission, points the HUD arrow at it, then closes the menu and
    /// pauses. It does not launch the mission.
    /// </summary>
    public void SelectMission(WNetriumMission mission) {
        if (currentMission) currentMission.Cancel();

        mission.Undo();
        mission.Enable(true);
        HUD.EnableArrow(true);
        HUD.UpdateArrowTarget(mission.transform);
        HUD.UpdateArrow();

        system.Call("sound1");
        ui.missionsMenu.Close(true);
        system.Pause();
    }

    /// <summary>
    /// A mission with an intro dialogue goes through the coroutine, which also teleports the rider;
    /// without one it launches in place.
    /// </summary>
    public void LaunchMission(WNetriumMission mission) {
        if (currentMission) currentMission.Cancel();

        if (mission.dialogue) StartCoroutine(DoLaunchMission(mission, mission.dialogue));
        else DoLaunchMission(mission);
    }

    public IEnumerator DoLaunchMission (WNetriumMission mission, WDialogueSequence dialogue) {

        // The intro and its props play only when this mission is neither the last cleared nor the
        // current one, so relaunching a mission skips its intro.
        if (mission != lastMission && mission != currentMission) {
            foreach (GameObject g in mission.props) g.SetActive(true);
            ui.dialogueWindow.Open();
            yield return StartCoroutine(ui.dialogueWindow.PlaySequence(dialogue));
        }

        //teleport rider into the mission, face the first objective
        system.rider.Teleport(mission.transform.position);
        if (mission.remainingObjectives.Count > 0) {
            Vector3 fwd = WGame.Flatten(mission.remainingObjectives[0].position - mission.transform.position);
            system.rider.Rotate(Quaternion.LookRotation(fwd));
        }

        // Overload resolution picks the single-argument method, which does the actual launch.
        DoLaunchMission(mission);
    }

    /// <summary>
    /// Undoes any current mission before launching the new one. Score is enabled even when mission
    /// is null.
    /// </summary>
    public void DoLaunchMission(WNetriumMission mission){
        if (mission != null) {
            if (currentMission != null) currentMission.Undo();
            mission.adventure = this;
            mission.Launch();
            HUD.MissionStart();
        }

        system.EnableScore(true);
    }

    /// <summary>
    /// Blanks the mission texts and plays the HUD clear cue at once; any end dialogue finishes
    /// before anything is awarded.
    /// </summary>
    public void MissionClear(WNetriumMission mission) {
        HUD.missionText.text = string.Empty;
        HUD.missionTime.text = string.Empty;
        HUD.MissionClear();
        if (mission.endDialogue) StartCoroutine(MissionClear(mission, mission.endDialogue));
        else DoMissionClear(mission);      
        
    }

    /// <summary>
    /// Same order as the launch coroutine: the dialogue window plays to the end, then the clear is
    /// applied.
    /// </summary>
    public IEnumerator MissionClear(WNetriumMission mission, WDialogueSequence dialogue) {
        ui.dialogueWindow.Open();
        yield return StartCoroutine(ui.dialogueWindow.PlaySequence(mission.endDialogue));
        DoMissionClear(mission);
    }

    /// <summary>
    /// lastMission is kept for retries and for skipping the intro on relaunch. Points, the cleared
    /// list and onClear apply only on the first clear, e.g. a 20-point mission cleared twice adds
    /// 20 once.
    /// </summary>
    public void DoMissionClear(WNetriumMission mission) {
        currentMission = null;
        lastMission = mission;
        if (!mission.cleared) {
            mission.cleared = true;
            missionInterface.clearPoints += mission.clearPoints;
            clearedMissions.Add(mission);
            // onClear goes through Call, so a value such as "ul_zinnie" unlocks a rider and an
            // unknown string does nothing.
            Call(mission.onClear);
        }
        ListMissions(missions);
        system.EnableScore(false);
        // The full check runs here, so both the all-points and the all-missions cues can fire on
        // the same clear, and they fire again on each later clear while their condition still
        // holds.
        AllClearCheck();
    }

    /// <summary>
    /// Retries the current mission, or the last cleared one when none is running, and repositions
    /// the rider as a launch does. The game pauses even when there is nothing to retry.
    /// </summary>
    public void RetryMission() {
        WNetriumMission retryMission = currentMission;
        if (currentMission == null) retryMission = lastMission;

        if (retryMission != null) {
            retryMission.Undo();

            system.rider.Teleport(retryMission.transform.position);
            if (retryMission.remainingObjectives.Count > 0) {
                Vector3 fwd = WGame.Flatten(retryMission.remainingObjectives[0].position - retryMission.transform.position);
                system.rider.Rotate(Quaternion.LookRotation(fwd));
            }


            retryMission.Enable(true);
        }
        system.Pause();
    }

    /// <summary>
    /// Only the first call since the last ListMissions plays the cue; later calls just count.
    /// </summary>
    public void NewMissions() {
        newMissions++;
        if (newMissions == 1) HUD.NewMissions();
    }

    public void ResetNewMissionCounter() {
        newMissions = 0;
    }

    /// <summary>
    /// Objective triggers do nothing without a running mission. When the mission's failIf.landed is
    /// set and the rider's state equals 100, the trigger is ignored without being consumed.
    /// </summary>
    public void Trigger(WObjectiveTrigger trig) {
        if (currentMission != null) {

            if (currentMission.failIf.landed) {
                if (system.rider.state.state == 100) {
                    return;
                }
            }

            // The mission records the objective before the trigger runs its own response.
            currentMission.Clear(trig);
            trig.Trigger();
        }
    }

    /// <summary>
    /// Dispatches named actions from menus and mission onClear strings. The named rider cases pick
    /// fixed positions 0 to 2 in riderData.riders and convert them to an index in the available
    /// list. Unmatched strings fall through silently.
    /// </summary>
    public void Call(string call) {
        
        List<WNetriumRiderDataRider> riders = riderInterface.riderData.riders;
        List<WNetriumRiderDataRider> available = riderInterface.availableRiders;

        switch (call) {
            case "r_nat":
                riderInterface.ChangeRider(available.IndexOf(riders[0]));
                break;
            case "r_zinnie":
                riderInterface.ChangeRider(available.IndexOf(riders[1]));
                break;
            case "r_jae":
                riderInterface.ChangeRider(available.IndexOf(riders[2]));
                break;
            // Next and previous only move the menu selection, wrapping at both ends.
            case "r_next":
                riderInterface.ChangeRider(false);
                break;
            case "r_prev":
                riderInterface.ChangeRider(true);
                break;
            case "r_select":
                SelectRider(riderInterface.selectedRider);
                break;
            case "ul_zinnie":
                UnlockRider(1);
                break;
            case "ul_jae":
                UnlockRider(2);
                break;
            case "ending":
                GoToEnding();
                break;
        }
    }

    /// <summary>
    /// Progress is saved before the fade. Pausing is blocked and the rider is made invulnerable so
    /// nothing interrupts the transition.
    /// </summary>
    public void GoToEnding () {
        SaveProgress(gameFile);
        system.state.canPause = false;
        system.rider.state.invulnerable = true;
        StartCoroutine(EndingFade());
    }

    IEnumerator EndingFade () {
        // The fade runs on WGame.game.stuff's coroutine runner; the ending scene loads once the
        // 3-second fade completes.
        yield return WGame.game.stuff.StartCoroutine(WGame.game.stuff.fader.DoFade(3f, false));
        WGame.game.LoadScene(WGame.game.episodeEndingScene, false);
    }

    /// <summary>
    /// r indexes riderData.riders, not the available list. RidersInit then refreshes availability,
    /// so unlocking a second rider makes the switch points appear.
    /// </summary>
    public void UnlockRider(int r) {
        WNetriumRiderDataRider rider = riderInterface.riderData.riders[r];
        rider.locked = false;
        HUD.UnlockRider(rider.name);
        RidersInit();
    }

    public void PlayDialogue(WDialogueSequence dialogue) {
        ui.dialogueWindow.Play(dialogue);
    }

    /// <summary>
    /// Removes the current rider and disables the rider camera while the menu is open. It records
    /// the switch point whose exitPoint SelectRider will use.
    /// </summary>
    public void OpenRiderMenu(WNetriumSwitchPoint switchPoint) {
        riderInterface.availableRiders = riderInterface.GetRiders();

        riderInterface.riderMenu.Open(false);
        HUD.PlaySound(0);
        system.rider.Remove();
        system.cameras.riderCam.enabled = false;
        riderInterface.switchPoint = switchPoint;
    }

    /// <summary>
    /// Spawns a fresh instance of the chosen prefab at the exit point of the switch point stored by
    /// OpenRiderMenu, so OpenRiderMenu must have run first.
    /// </summary>
    public void SelectRider(WRider r) {
        riderInterface.riderMenu.Close(true);
        system.rider = Instantiate(r);
        system.PlayerReinit(riderInterface.switchPoint.exitPoint);
        system.cameras.riderCam.enabled = true;
    }

    /// <summary>
    /// Erasing first removes keys for missions or spots that are no longer cleared. Only cleared
    /// missions, cleared spots and unlocked riders get keys; their absence reads back as 0.
    /// </summary>
    public void SaveProgress(int file) {
        newGame = false;
        EraseProgress(file);
        PlayerPrefs.SetInt(S_ClearPoints(file), missionInterface.clearPoints);
        foreach (WNetriumMission m in missions) {
            if (m.cleared) PlayerPrefs.SetInt(S_ClearedMissions(file, m), 1);
        }

        if (boss.cleared) PlayerPrefs.SetInt(S_Boss(file), 1);

        foreach (WGraffitiSpot s in clearedSpots) {
            // The spot's pattern value is stored as is; loading treats 1 or more as cleared and 3
            // or more as done.
            PlayerPrefs.SetFloat(S_ClearedSpots(file, s), s.pattern.value);
            PlayerPrefs.SetInt(S_TaggedBy(file, s), s.taggedBy.handling.tagging.artistNum);
        }

        // Rider 0 is never saved or loaded as unlocked; the loop starts at 1.
        for (int i = 1; i < riderInterface.riderData.riders.Count; i++) {
            if (!riderInterface.riderData.riders[i].locked) PlayerPrefs.SetInt(S_RiderFile(file, i), 1);
            // EraseProgress deletes neither this game-wide unlock key nor the hasData flag, so
            // both outlive a per-file wipe.
            if (!riderInterface.riderData.riders[i].locked) PlayerPrefs.SetInt(S_RiderGame(i), 1);
        }

        PlayerPrefs.SetInt(S_GameFile(file), 1);

        PlayerPrefs.SetInt(S_CurrentRider(file), system.rider.handling.tagging.artistNum);
    }

    /// <summary>
    /// Missing keys read as 0, so an empty slot loads with no points, nothing cleared and riders
    /// unchanged.
    /// </summary>
    public void LoadProgress(int file) {
        missionInterface.clearPoints = PlayerPrefs.GetInt(S_ClearPoints(file));
        foreach (WNetriumMission m in missions) {
            m.cleared = PlayerPrefs.GetInt(S_ClearedMissions(file, m)) == 1;
            if (m.cleared) clearedMissions.Add(m);
            m.ClearedCheck();
        }

        boss.cleared = PlayerPrefs.GetInt(S_Boss(file)) == 1;
        if (boss.cleared) boss.Enable(false);

        foreach (WGraffitiSpot s in spots) {
            float value = PlayerPrefs.GetFloat(S_ClearedSpots(file, s));
            // A missing tagger key gives 0, so every spot, tagged or not, is assigned the first
            // rider's prefab and tagging stages.
            int taggedBy = PlayerPrefs.GetInt(S_TaggedBy(file, s));
            s.stages = riderInterface.riderData.riders[taggedBy].prefab.handling.tagging.stages;
            s.taggedBy = riderInterface.riderData.riders[taggedBy].prefab;
            // A saved value of 0.5 restores a partial decal but doesn't count as cleared; 1 to 3
            // hides the marker and counts; 3 or more also marks the spot done.
            if (value > 0) {
                s.pattern.value = value;
                s.DecalUpdate();
                if (s.pattern.value >= 1f) {
                    s.Marker(false);
                    clearedSpots.Add(s);
                }
                if (s.pattern.value >= 3f) s.done = true;
            }
        }

        for (int i = 1; i < riderInterface.riderData.riders.Count; i++) {
            if (PlayerPrefs.GetInt(S_RiderFile(file, i)) == 1) riderInterface.riderData.riders[i].locked = false;
        }
    }

    /// <summary>
    /// Deletes this slot's per-file keys. It uses the current list indices, so it must run after
    /// MissionsInit and SpotsInit.
    /// </summary>
    public void EraseProgress(int file) {
        PlayerPrefs.DeleteKey(S_CurrentRider(file));
        PlayerPrefs.DeleteKey(S_ClearPoints(file));
        foreach (WNetriumMission m in missions) {
            PlayerPrefs.DeleteKey(S_ClearedMissions(file, m));
        }

        PlayerPrefs.DeleteKey(S_Boss(file));

        foreach (WGraffitiSpot s in spots) {
            PlayerPrefs.DeleteKey(S_ClearedSpots(file, s));
            PlayerPrefs.DeleteKey(S_TaggedBy(file, s));
        }

        for (int i = 1; i < riderInterface.riderData.riders.Count; i++) {
            PlayerPrefs.DeleteKey(S_RiderFile(file, i));
        }
    }

    /// <summary>
    /// justPoints skips the mission check, which Tag uses because tagging can't clear missions.
    /// </summary>
    void AllClearCheck(bool justPoints = false) {
        if (missionInterface.ClearPointCheck(missions, spots)) AllPointsClear();
        if (!justPoints && missionInterface.AllClearCheck(clearedMissions, missions)) AllMissionsClear();
    }

    void AllPointsClear() {
        HUD.Action("All Points");
        HUD.PlaySound(WNetriumAdventureHUD.s_allClear);
    }

    void AllMissionsClear() {
        HUD.Action("All Clear");
        HUD.PlaySound(WNetriumAdventureHUD.s_allClear);
    }

    /// <summary>
    /// Every per-file key starts with "ADV_GF" and the slot number, e.g. slot 2 gives "ADV_GF2_CP".
    /// </summary>
    public string S_ClearPoints(int file) {
        return "ADV_GF" + file.ToString() + "_CP";
    }

    public string S_ClearedMissions(int file, WNetriumMission m) {
        // Slot 2 and mission index 5 give "ADV_GF2_M5_cleared"; a mission missing from the list
        // gets index -1.
        return "ADV_GF" + file.ToString() + "_M" + missions.IndexOf(m).ToString() + "_cleared";
    }

    public string S_ClearedSpots (int file, WGraffitiSpot s) {
        // Slot 0 and spot index 3 give "ADV_GF0_S3", and the tagger key adds "_taggedBy".
        return "ADV_GF" + file.ToString() + "_S" + spots.IndexOf(s).ToString();
    }

    public string S_TaggedBy(int file, WGraffitiSpot s) {
        return "ADV_GF" + file.ToString() + "_S" + spots.IndexOf(s).ToString() + "_taggedBy";
    }

    public static string S_Boss(int file) {
        return "ADV_GF" + file.ToString() + "_bossCleared";
    }

    public static string S_CurrentRider(int file) {
        return "ADV_GF" + file.ToString() + "_rider";
    }

    public static string S_RiderFile(int file, int rider) {
        return "ADV_GF" + file.ToString() + "_r" + rider.ToString() + "_ul";
    }

    public static string S_RiderGame(int rider) {
        // Carries no slot number, so one unlock covers every save file.
        return "ADV_r" + rider.ToString() + "_ul";
    }

    public static string S_GameFile(int file) {
        return "ADV_GF" + file.ToString() + "_hasData";
    }
}

[System.Serializable]
public class WNetriumAdventureMissions {
    public int clearPoints;
    public GameObject missionListParent;
    public RectTransform listRect;
    public GameObject listItemPrefab;
    public GameObject listItemPrefabDone;
    public Text listItemPrefabScore;
    public Text missionCounter;
    public Text clearPointCounter;
    public Text spotCounter;
    public List<GameObject> listItems;
    public List<GameObject> listItemScores;
    /// <summary>
    /// Vertical offset applied to the list parent; 0 shows the top of the list.
    /// </summary>
    public float scroll;
    float scrollVel;
    float scrollSpeed = 4f;
    /// <summary>
    /// Matches the 25-unit entry spacing used by MakeListItem.
    /// </summary>
    float listItemPrefabHeight = 25f;

    /// <summary>
    /// Picks a scroll velocity from a touch drag inside the list, or from the mouse hovering in the
    /// list and the scroll wheel, then moves, damps and clamps the scroll offset. count is the
    /// number of entries.
    /// </summary>
    public void Update (int count = 1) {
        Rect r = listRect.rect;
        
        if (Input.touches.Length > 0) {
            Vector2 touchPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(listRect, Input.touches[0].position, Camera.main, out touchPos);
            // A drag sets velocity from its vertical movement as a fraction of screen height,
            // scaled by speed and entry height.
            if (r.Contains(touchPos)) scrollVel = Input.touches[0].deltaPosition.y / Screen.currentResolution.height * scrollSpeed * listItemPrefabHeight;
        } else {

            Vector2 mousePos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(listRect, Input.mousePosition, Camera.main, out mousePos);
            if (r.Contains(mousePos)) {
                float vel = (-mousePos.y - r.height * 0.5f) / Screen.currentResolution.height;
                // Offsets under 0.05 of screen height are a dead zone that leaves the previous
                // velocity to decay.
                if (Mathf.Abs(vel) >= 0.05f) {
                    scrollVel = vel * scrollSpeed;
                }
            }

            if (Input.mouseScrollDelta != Vector2.zero) {
                // The wheel overrides any hover velocity set this frame.
                scrollVel = -Input.mouseScrollDelta.y;
            }

        }
        

        // Velocity is scaled by 4 and decays by 10% each frame, e.g. 1 moves 4 units, then 3.6,
        // then 3.24.
        scroll += scrollVel * scrollSpeed;
        scrollVel *= 0.9f;
        // The maximum is the list's height plus the rect's yMin, e.g. 10 entries with yMin -150
        // allow up to 100.
        scroll = Mathf.Clamp(scroll, 0f, count * listItemPrefabHeight + listRect.rect.yMin);

        missionListParent.transform.localPosition = new Vector3(0f, scroll);
    }

    /// <summary>
    /// Keyboard or gamepad selection scrolls only in lists of 7 or more missions, and never while
    /// the screen is touched.
    /// </summary>
    public void OnSelectInList (WNetriumAdventure a, WNetriumMission mission) {
        if (a.missions.Count >= 7 && Input.touches.Length <= 0) Scroll(a.missionsOrdered.IndexOf(mission), a.missions.Count);
    }

    public void Scroll(int sel, int count = 1) {
        // Places the offset in proportion to the entry's index, e.g. entry 5 of 10 with yMin -150
        // lerps to 50 out of 100.
        scroll = Mathf.Lerp(0f, listItemPrefabHeight * count + listRect.rect.yMin, (float)sel / count);
    }

    /// <summary>
    /// Locked missions and inactive spots are left out, so the total grows as missions unlock.
    /// </summary>
    public int GetTotalClearPoints(List<WNetriumMission> missions, List<WGraffitiSpot> spots) {
        int cp = 0;

        foreach (WNetriumMission m in missions) if (!m.locked) cp += m.clearPoints;
        foreach (WGraffitiSpot s in spots) if (s.gameObject.activeSelf) cp += 10;

        return cp;
    }

    public bool ClearPointCheck(List<WNetriumMission> missions, List<WGraffitiSpot> spots) {
        // Using >= means points beyond the total also count as complete.
        if (clearPoints >= GetTotalClearPoints(missions, spots)) return true;
        else return false;
    }

    public bool AllClearCheck(List<WNetriumMission> clearedMissions, List<WNetriumMission> missions) {
        // Only the counts are compared, not which missions are in the list.
        if (clearedMissions.Count >= missions.Count) return true;
        else return false;
    }

    /// <summary>
    /// Sorts by price, then clear points, then name, all ascending; e.g. two price-0 missions worth
    /// 10 and 5 put the 5-point one first.
    /// </summary>
    public int ByPrice(WNetriumMission m1, WNetriumMission m2) {
        if (m1.price == m2.price) {
            if (m1.clearPoints == m2.clearPoints) return m1.name.CompareTo(m2.name);
            else return m1.clearPoints.CompareTo(m2.clearPoints);

        } else return m1.price.CompareTo(m2.price);
    }
}

[System.Serializable]
public class WNetriumAdventureHUD {
    public Animator       anim;

    public Text             missionText;
    public Transform        missionArrow;
    public Transform        missionArrowTarget;
    public Text joinedMessage;
    public Text missionTime;
    public Text spotCounter;
    public AudioSource audioSource;
    public WSoundEffect[] sounds;
    /// <summary>
    /// Indices into sounds, so the array needs at least 5 entries.
    /// </summary>
    public const int s_missionStart = 0;
    public const int s_missionClear = 1;
    public const int s_missionFailed = 2;
    public const int s_newMissions = 3;
    public const int s_allClear = 4;


    public void MissionStart () {
        PlaySound(s_missionStart);
    }

    public void MissionClear() {
        Action("OK");
        EnableArrow(false);
        PlaySound(s_missionClear);
    }

    public void MissionFailed() {
        Action("Failed");
        EnableArrow(false);
        PlaySound(s_missionFailed);
    }

    public void NewMissions() {
        Action("New Missions");
        PlaySound(s_newMissions);
    }

    public void UnlockRider(string name) {
        joinedMessage.text = name + " has joined you!";
        Action("Joined");
        // Rider unlocks reuse the new-missions sound.
        PlaySound(s_newMissions);
    }

    public void EnableArrow(bool enable) {
        missionArrow.gameObject.SetActive(enable);
    }

    public void UpdateArrow() {
        // The arrow turns only while visible and with a target set.
        if (missionArrow.gameObject.activeSelf && missionArrowTarget != null) missionArrow.LookAt(missionArrowTarget);
    }

    public void UpdateArrowTarget(Transform target) {
        missionArrowTarget = target;
    }

    public void UpdateMissionTime(string time) {
        missionTime.text = time;
    }

    public void PlaySound(int sound) {
        WAudio.PlaySound(sounds[sound], audioSource);
    }

    public void Action(string action) {
        // Trigger names are the action prefixed with "Triggers/", e.g. "Triggers/Spot".
        anim.SetTrigger("Triggers/" + action);
    }
}

[System.Serializable]
public class WNetriumAdventureUI {
    public WMenu pauseMenu;
    public WMenu missionsMenu;
    public WMenu saveMenu1;
    public WMenu saveMenu2;
    public WInGameDialogueWindow dialogueWindow;
    public WDialogueSequence intro;
}

[System.Serializable]
public class WNetriumAdventureRiderInterface {
    public WNetriumRiderData riderData;
    public List<WNetriumRiderDataRider> availableRiders;
    public Animator animator;
    public WNetriumMainMenuRiderAnim riderDetails;
    public WMenu riderMenu;
    public WRider selectedRider;
    public WNetriumSwitchPoint switchPoint;
    public List<WNetriumSwitchPoint> switchPoints;
    /// <summary>
    /// Cursor for next and previous cycling through availableRiders, kept apart from selectedRider.
    /// </summary>
    int touchRider;

    /// <summary>
    /// Returns the unlocked riders in riderData order and shows a menu icon only for each unlocked
    /// rider.
    /// </summary>
    public List<WNetriumRiderDataRider> GetRiders() {
        List<WNetriumRiderDataRider> riders = new List<WNetriumRiderDataRider>();
        foreach (WNetriumRiderDataRider r in riderData.riders) {
            if (!r.locked) riders.Add(r);
            r.menuIcon.SetActive(!r.locked);
        }

        return riders;
    }

    /// <summary>
    /// r indexes availableRiders, not riderData.riders.
    /// </summary>
    public void ChangeRider(int r) {
        ChangeRider (riderData.riders, availableRiders[r]);
    }

    public void ChangeRider (bool prev) {
        if (prev) touchRider--;
        else touchRider++;

        // Wraps both ways, e.g. with 3 available riders, next from 2 goes to 0.
        if (touchRider < 0) touchRider = availableRiders.Count - 1;
        else if (touchRider >= availableRiders.Count) touchRider = 0;

        riderMenu.eventSystem.SetSelectedGameObject(availableRiders[touchRider].menuIcon);
    }

    /// <summary>
    /// Sets the prefab that "r_select" will spawn and fills the details panel with the rider's
    /// name, colour, symbol and stat bars.
    /// </summary>
    public void ChangeRider(List<WNetriumRiderDataRider> riders, WNetriumRiderDataRider rider) {
        selectedRider = rider.prefab;

        Action ("Rider Name");
        riderDetails.name.text = rider.name;
        riderDetails.name.color = rider.colour;
        riderDetails.specialty.text = "Specialty: " + rider.specialty;
        riderDetails.symbol.sprite = rider.symbol;
        // The symbol is shown at half its texture size.
        riderDetails.symbol.rectTransform.sizeDelta = rider.symbol.textureRect.size * 0.5f;
        riderDetails.symbol.color = rider.colour;
        riderDetails.speed.fillAmount = rider.speed;
        riderDetails.power.fillAmount = rider.power;
        riderDetails.tricks.fillAmount = rider.tricks;
        riderDetails.graffiti.fillAmount = rider.graffiti;
    }

    public void Action (string trig) {
        animator.SetTrigger ("Triggers/" + trig);
    }

    public void Riders(bool enabled) {
        riderDetails.parent.SetActive(enabled);
    }
}
/// <summary>
/// Hides the boss object at Init. Launch shows it, sets it as the orbit camera's second target and
/// plays its theme. Complete detaches the rider if it is parented in the boss's hierarchy, hides
/// the boss and returns the rider to the mission's position before the base completion.
/// </summary>
public class WNetriumBoss : WNetriumMission {
    public GameObject boss;
    public WSong theme;

    public override void Init() {
        boss.SetActive(false);
        base.Init();
    }

    public override void Launch() {
        boss.SetActive(true);
        adventure.system.cameras.riderCam.orbit.secondaryTarget = boss;

        WGame.game.sound.music.PlaySong(theme);

        base.Launch();
    }

    public override void Complete() {
        // The rider is unparented before the boss is deactivated, since a rider riding the boss
        // shares its root.
        if (adventure.system.rider.transform.root == boss.transform.root) adventure.system.rider.Deparent();
        boss.SetActive(false);
        adventure.system.cameras.riderCam.orbit.secondaryTarget = null;
        adventure.system.rider.Teleport(transform.position);
        base.Complete();
    }
}
