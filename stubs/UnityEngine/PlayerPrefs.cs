// Stand-in for UnityEngine's PlayerPrefs (Unity cannot be had here): a key-value store kept in a text file
// (GAME_PREFS, else ./PlayerPrefs.txt), one "key<TAB>type<TAB>value" line per key, rewritten on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

public class PlayerPrefs
{
    static Dictionary<string, (string type, string value)> store;
    static string path;

    static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

    static string Unescape(string s)
    {
        StringBuilder b = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length)
            {
                c = s[++i];
                c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
            }
            b.Append(c);
        }
        return b.ToString();
    }

    internal static void Load()
    {
        path = Environment.GetEnvironmentVariable("GAME_PREFS");
        if (string.IsNullOrEmpty(path)) path = "PlayerPrefs.txt";
        store = new Dictionary<string, (string, string)>();
        if (!File.Exists(path)) return;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] f = line.Split('\t');
            if (f.Length == 3) store[Unescape(f[0])] = (f[1], Unescape(f[2]));
        }
    }

    static Dictionary<string, (string type, string value)> Store()
    {
        if (store == null) Load();
        return store;
    }

    public static void Save()
    {
        StringBuilder b = new StringBuilder();
        foreach (KeyValuePair<string, (string type, string value)> e in Store())
        {
            b.Append(Escape(e.Key)).Append('\t').Append(e.Value.type).Append('\t').Append(Escape(e.Value.value)).Append('\n');
        }
        File.WriteAllText(path, b.ToString());
    }

    /// <summary>
    /// Each Set writes the whole file at once (Save runs inside Set), whereas Unity keeps changes
    /// in memory until Save is called or the application quits.
    /// </summary>
    static void Set(string key, string type, string value)
    {
        Store()[key] = (type, value);
        Save();
    }

    static string Get(string key, string type)
    {
        (string type, string value) e;
        return Store().TryGetValue(key, out e) && e.type == type ? e.value : null;
    }

    public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
    public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
    public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

    public static int GetInt(string key, int defaultValue = 0)
    {
        string v = Get(key, "int");
        return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        string v = Get(key, "float");
        return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
    }

    public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }
    public static bool HasKey(string key) { return Store().ContainsKey(key); }

    public static void DeleteKey(string key)
    {
        if (Store().Remove(key)) Save();
    }

}
