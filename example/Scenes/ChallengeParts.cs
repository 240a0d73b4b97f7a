using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Challenge mode's parts: the challenge child of the system prefab (rules, status, the spot
/// counter and timer on its canvas, the pause menu, sounds) with its two prefabs, the cleared
/// banner and the results (WNetriumResults: the time, a menu ranking it on the chosen scoreboard,
/// retry and menu; and the online leaderboard, whose client keeps its board under its publicCode).
/// </summary>
public static class ChallengeParts
{
    public static WNetriumChallenge Challenge(WNetriumSystem system, Transform parent)
    {
        WNetriumChallenge c = Make.Part<WNetriumChallenge>("challenge", parent);
        c.rules.baseTime = 120f;
        c.ui.canvas = Make.Part<Canvas>("challengeCanvas", c.transform);
        c.ui.spotCounter = Make.Label("spotCounter", c.ui.canvas.transform);
        c.ui.hudTimer = Make.Label("hudTimer", c.ui.canvas.transform);
        c.ui.pauseMenu = system.ui.pauseMenu;
        c.sound = Make.Part<AudioSource>("challengeAudio", c.transform);
        c.sounds = new[] { SystemPrefab.Sound("cleared", 2f) };

        WMenu cleared = Make.Part<WMenu>("cleared");
        Make.Label("clearedTitle", cleared.transform, "Challenge cleared!");
        c.prefabs.cleared = PlayerLoop.Prefab(cleared.gameObject).GetComponent<WMenu>();
        c.prefabs.results = Results();
        return c;
    }

    /// <summary>
    /// The results: its clip (on unscaled time, as time is stopped by then) plays a sound, starts
    /// the time counting up and opens the menu; the leaderboard runs beside it.
    /// </summary>
    static GameObject Results()
    {
        GameObject root = Make.Obj("Results");
        WNetriumResults r = root.AddComponent<WNetriumResults>();
        EventSystem es = Make.Part<EventSystem>("EventSystem", root.transform);
        r.visual.anim = root.AddComponent<Animator>();
        r.visual.anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        r.visual.anim.clip = Riders.Clip("Results", 2f, false, "Sound", 0.2f, 0, "Score", 0.5f, 0, "OpenMenu", 2f, 0);
        r.visual.score = Make.Label("resultTime", root.transform);
        r.sounds = new[] { SystemPrefab.Sound("results", 1f) };
        r.menu = SystemPrefab.Menu("results", root.transform, es);
        r.menu.firstSelected = Make.Button("leaderboard", r.menu.transform, r, "Call", "leaderboard").gameObject;
        Make.Button("retry", r.menu.transform, r, "Call", "timeo_retry");
        Make.Button("menu", r.menu.transform, r, "Call", "timeo_menu");

        // The online leaderboard: elements by WNetriumLeaderboard's indices (getting scores,
        // couldn't get scores, scoreboard, name input, done menu); the first three are panels.
        WNetriumLeaderboard lb = Make.Part<WNetriumLeaderboard>("onlineLeaderboard", root.transform);
        lb.board = lb.gameObject.AddComponent<dreamloLeaderBoard>();
        lb.board.publicCode = "netrium-challenge";
        string[] names = { "gettingScores", "couldntGetScores", "onlineScores", "nameInput", "done" };
        string[] titles = { "Getting scores...", "Couldn't get scores.", "Online leaderboard", "Your name", "" };
        lb.elements = new WMenu[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            lb.elements[i] = SystemPrefab.Menu(names[i], lb.transform, es);
            lb.elements[i].isMenu = i > 2;
            Make.Label(names[i] + "Text", lb.elements[i].transform, titles[i]);
        }
        lb.scores = new Text[10];
        for (int i = 0; i < 10; i++)
            lb.scores[i] = Make.Label("online" + (i + 1), lb.elements[2].transform);
        Transform done = lb.elements[4].transform;
        lb.elements[4].firstSelected = Make.Button("done_retry", done, lb, "Call", "timeo_retry").gameObject;
        Make.Button("done_menu", done, lb, "Call", "timeo_menu");
        Make.Fill(root);
        return PlayerLoop.Prefab(root);
    }
}
