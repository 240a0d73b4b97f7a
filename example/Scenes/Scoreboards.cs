using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The five scoreboard prefabs (25, 50, 100, all spots, race): ten score Texts and an end menu
/// with End and Retry. Challenge boards rank times low to high; the race board high to low.
/// </summary>
public static class Scoreboards
{
    static WScoreboard[] prefabs;

    public static WScoreboard[] Prefabs()
    {
        if (prefabs != null && prefabs[0] != null)
            return prefabs;
        string[] names = { "c25", "c50", "c100", "call", "race" };
        prefabs = new WScoreboard[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject go = Make.Obj("Scoreboard " + names[i]);
            WScoreboard board = go.AddComponent<WScoreboard>();
            board.name = names[i];
            board.lowToHigh = i < 4;
            board.newScoreColour = Color.yellow;
            for (int r = 0; r < 10; r++)
                board.scoreText.Add(Make.Label("rank" + (r + 1), go.transform));
            board.endMenu = Make.Part<WMenu>("scoreboardMenu", go.transform);
            board.endMenu.eventSystem = Make.Part<EventSystem>("EventSystem", go.transform);
            board.endMenu.firstSelected = Make.Button("end", board.endMenu.transform, board, "End").gameObject;
            Make.Button("retry", board.endMenu.transform, board, "Retry");
            board.endMenu.gameObject.SetActive(false);
            prefabs[i] = PlayerLoop.Prefab(go).GetComponent<WScoreboard>();
        }
        return prefabs;
    }
}
