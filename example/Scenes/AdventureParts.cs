/*
 * Fills in the adventure component's HUD, ui, missionInterface and riderInterface sub-objects,
 * which this code reads from the component instead of creating, with new scene objects and clips.
 * The missions menu is made before the list rect and counters that are parented under it, and the
 * rider menu is made before the rider icons, buttons and details placed on its transform. Rider
 * buttons are wired with persistent listeners that call Call on the adventure component, each
 * passing a string that names the action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The adventure child of the system prefab: its HUD (under the system HUD, so hiding the HUD
/// hides it), the mission list in the missions menu (row prefabs with Text, Button and
/// EventTrigger), the pause, missions and save menus, the in-game dialogue window, and the rider
/// interface (rider data, menu with wired buttons, details; switch points are found in the level).
/// </summary>
public static class AdventureParts
{
    public static WNetriumAdventure Build(WNetriumSystem system, Transform canvas, EventSystem es)
    {
        WNetriumAdventure a = Make.Part<WNetriumAdventure>("adventure", system.transform);
        a.system = system;

        WNetriumAdventureHUD h = a.HUD;
        // Parented under the system HUD's transform, the HUD's labels, animator and audio hang off
        // this one object.
        Transform hud = Make.Part<RectTransform>("adventureHUD", system.HUD.transform).transform;
        h.anim = hud.gameObject.AddComponent<Animator>();
        h.missionText = Make.Label("missionText", hud);
        h.missionTime = Make.Label("missionTime", hud);
        h.spotCounter = Make.Label("spotCounter", hud);
        h.joinedMessage = Make.Label("joinedMessage", hud);
        // The arrow hangs 4 up and 12 ahead of the camera's trail reference and starts inactive.
        h.missionArrow = Make.Obj("missionArrow", system.cameras.trailRef.transform, new Vector3(0f, 4f, 12f)).transform;
        h.missionArrow.gameObject.SetActive(false);
        h.audioSource = Make.Part<AudioSource>("adventureAudio", hud);
        h.sounds = new[]
        {
            SystemPrefab.Sound("mission start", 1f), SystemPrefab.Sound("mission clear", 1f), SystemPrefab.Sound("mission failed", 1f),
            SystemPrefab.Sound("new missions", 1f), SystemPrefab.Sound("all clear", 2f),
        };

        WNetriumAdventureUI ui = a.ui;
        ui.pauseMenu = SystemPrefab.Menu("adventurePause", canvas, es, system,
            "pause_continue", "pause_missions", "pause_retryMission", "pause_savemenu1", "pause_savemenu2", "pause_menu");
        Make.Label("pauseTitle", ui.pauseMenu.transform, "Paused");
        ui.saveMenu1 = SystemPrefab.Menu("saveMenu1", canvas, es, system, "savemenu1_save", "save", "back");
        Make.Label("save1Text", ui.saveMenu1.transform, "Save and return to the main menu?");
        ui.saveMenu2 = SystemPrefab.Menu("saveMenu2", canvas, es, system, "savemenu2_save", "back");
        Make.Label("save2Text", ui.saveMenu2.transform, "Save and quit?");
        ui.missionsMenu = SystemPrefab.Menu("missions", canvas, es, system, "missions_back");

        // The list: rows 25 apart in a 600 x 200 rect.
        WNetriumAdventureMissions m = a.missionInterface;
        m.listRect = Make.Part<RectTransform>("listRect", ui.missionsMenu.transform);
        m.listRect.sizeDelta = new Vector2(600f, 200f);
        m.missionListParent = Make.Part<RectTransform>("missionList", m.listRect).gameObject;
        m.listItemPrefab = Row("mission");
        m.listItemPrefabDone = Row("missionDone");
        // The score label is built with no parent and turned into a prefab; the list keeps only
        // its Text.
        m.listItemPrefabScore = PlayerLoop.Prefab(Make.Label("missionScore", null).gameObject).GetComponent<Text>();
        m.missionCounter = Make.Label("missionCounter", ui.missionsMenu.transform);
        m.clearPointCounter = Make.Label("clearPoints", ui.missionsMenu.transform);
        m.spotCounter = Make.Label("spots", ui.missionsMenu.transform);

        // The window is attached to the trail reference, then given the system and the rider
        // camera.
        WInGameDialogueWindow w = StoryScenes.Window<WInGameDialogueWindow>(canvas, system.cameras.trailRef);
        w.system = system;
        w.gameCam = system.cameras.riderCam;
        ui.dialogueWindow = w;

        WNetriumAdventureRiderInterface r = a.riderInterface;
        r.riderMenu = SystemPrefab.Menu("riderMenu", canvas, es);
        Transform t = r.riderMenu.transform;
        r.animator = r.riderMenu.gameObject.AddComponent<Animator>();
        r.riderData = a.gameObject.AddComponent<WNetriumRiderData>();
        r.riderData.riders = MainMenuScene.RiderList(a, t);
        foreach (WNetriumRiderDataRider rider in r.riderData.riders)
            rider.menuIcon.AddComponent<Button>().onClick.AddPersistentListener(a, "Call", rider.menuIcon.name);
        // Indexing riders[0] needs RiderList to return at least one rider.
        r.riderMenu.firstSelected = r.riderData.riders[0].menuIcon;
        foreach (string call in new[] { "r_next", "r_prev", "r_select" })
            Make.Button(call, t, a, "Call", call);
        MainMenuScene.RiderDetails(r.riderDetails, t);
        return a;
    }

    static GameObject Row(string name)
    {
        Text t = Make.Label(name, null);
        t.gameObject.AddComponent<Button>();
        t.gameObject.AddComponent<EventTrigger>();
        // The row label, made with no parent, gets a Button and an EventTrigger before becoming a
        // prefab.
        return PlayerLoop.Prefab(t.gameObject);
    }
}
