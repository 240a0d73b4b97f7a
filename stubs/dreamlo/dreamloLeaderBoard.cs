// Stand-in for the dreamlo leaderboard client (the online asset cannot be had here): a local board kept in
// PlayerPrefs under a key made from publicCode, one entry a name (replaced only by a better score), read back
// best first. It never touches the network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class dreamloLeaderBoard : MonoBehaviour
{
    public string publicCode = "";
    public string privateCode = "";

    public struct Score
    {
        public string playerName;
        public int score;
        public int seconds;
        public string shortText;
        public string dateString;
    }

    Score[] loaded;

    string Key { get { return "dreamlo " + publicCode; } }

    static string Clean(string s) { return (s ?? "").Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' '); }

    List<Score> Stored()
    {
        List<Score> list = new List<Score>();
        foreach (string line in PlayerPrefs.GetString(Key, "").Split('\n'))
        {
            string[] f = line.Split('\t');
            if (f.Length != 5) continue;
            list.Add(new Score { playerName = f[0], score = int.Parse(f[1]), seconds = int.Parse(f[2]), shortText = f[3], dateString = f[4] });
        }
        return list;
    }

    public void AddScore(string playerName, int totalScore) { AddScore(playerName, totalScore, 0, ""); }

    public void AddScore(string playerName, int totalScore, int totalSeconds, string shortText)
    {
        playerName = Clean(playerName);
        List<Score> list = Stored();
        int i = list.FindIndex(s => s.playerName == playerName);
        if (i >= 0 && list[i].score >= totalScore) return;
        if (i >= 0) list.RemoveAt(i);
        list.Add(new Score
        {
            playerName = playerName,
            score = totalScore,
            seconds = totalSeconds,
            shortText = Clean(shortText),
            dateString = DateTime.Now.ToString("G", CultureInfo.InvariantCulture)
        });
        PlayerPrefs.SetString(Key, string.Join("\n", list.Select(s => s.playerName + "\t" + s.score + "\t" + s.seconds + "\t" + s.shortText + "\t" + s.dateString)));
    }

    public void LoadScores()
    {
        loaded = Stored().OrderByDescending(s => s.score).ThenBy(s => s.seconds).ToArray();
    }

    // Null until the scores have been loaded.
    public Score[] ToScoreArray() { return loaded == null ? null : (Score[])loaded.Clone(); }
}
