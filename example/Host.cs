/*
 * Drives the game without a player by turning text commands into faked input and direct UI calls.
 * Start resets PlayerLoop and the input state, loads a scene and steps a few frames. Command
 * splits each line into words and then either sets Input keys, buttons, axes and touches, or calls
 * UI components found by name, usually stepping PlayerLoop in fixed 1/60 s frames afterwards. The
 * held set and the fingers array carry input from one command to the next. Step, Touch and Run
 * stop as soon as the game asks to quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: starts the world at a first scene and carries out the player's commands
/// (README lists them), 60 frames a second of game time.
/// </summary>
public static class Host
{
    /// <summary>
    /// The fixed game-time step: Wait and Touch turn seconds into frame counts with it, so 0.5 s is
    /// 30 frames.
    /// </summary>
    public const float Frame = 1f / 60f;
    /// <summary>
    /// Keys put down by hold; key checks this set so a tapped key that is also held stays down
    /// after the tap.
    /// </summary>
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    /// <summary>
    /// Touches left down by the last fingers command, each stationary at its point; the next call
    /// compares against them.
    /// </summary>
    static UnityEngine.Touch[] fingers = new UnityEngine.Touch[0];

    public static void Start(string firstScene = "prestart")
    {
        // Clearing PlayerLoop, the held keys and the fingers first lets Start be called again for
        // a fresh run.
        PlayerLoop.Reset();
        held.Clear();
        fingers = new UnityEngine.Touch[0];
        Scenes.Register();
        SceneManager.LoadScene(firstScene);
        // The first scenes hand on to each other a frame apart: prestart, start, mainMenu.
        Step(6);
    }

    public static bool Quit => Application.quitRequested;

    /// <summary>Runs each command of the text (one a line, # starts a comment); returns what they printed.</summary>
    public static string Run(string commands)
    {
        var output = new StringBuilder();
        foreach (string raw in commands.Split('\n'))
        {
            if (Quit)
                break;
            output.Append(Command(raw));
        }
        return output.ToString();
    }

    public static string Command(string raw)
    {
        // Everything after the first # is dropped, so a line that is only a comment returns an
        // empty string without stepping.
        string line = raw.Split('#')[0].Trim();
        if (line.Length == 0)
            return "";
        // A null separator splits on any run of whitespace, so p[0] is the command and arg is the
        // second word, or null when there is none.
        string[] p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string arg = p.Length > 1 ? p[1] : null;
        // Reads word i as an invariant-culture float, or returns d when the line is shorter; a
        // non-numeric word makes float.Parse throw out of Command.
        float Num(int i, float d) => p.Length > i ? float.Parse(p[i], CultureInfo.InvariantCulture) : d;
        switch (p[0])
        {
            case "wait": Wait(Num(1, 0)); break;
            case "key":
                Input.SetKey(Key(arg), true);
                // The key is down for at least one frame: key space 0.5 holds it 30 frames,
                // restores its held state, then steps once more so the release is seen.
                Wait(Mathf.Max(Num(2, 0), Frame));
                Input.SetKey(Key(arg), held.Contains(Key(arg)));
                Step(1);
                break;
            case "button":
                float seconds = 0;
                // The last word is the hold time only with three or more words, so button Fire 1
                // presses Fire for 60 frames while button Left Trigger keeps both words.
                bool timed = p.Length > 2 && float.TryParse(p[p.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                string buttonName = string.Join(" ", p, 1, p.Length - (timed ? 2 : 1));
                Input.SetButton(buttonName, true);
                Wait(Mathf.Max(seconds, Frame));
                Input.SetButton(buttonName, false);
                Step(1);
                break;
            case "hold": held.Add(Key(arg)); Input.SetKey(Key(arg), true); break;
            case "release": held.Remove(Key(arg)); Input.SetKey(Key(arg), false); break;
            case "axis": Input.SetAxis(string.Join(" ", p, 1, p.Length - 2), Num(p.Length - 1, 0)); break;
            case "touch": Touch(arg, Mathf.Max(Num(2, 0), Frame)); break;
            case "fingers": Fingers((int)Num(1, 0), new Vector2(Num(2, 0), Num(3, 0)), Num(4, 0)); break;
            case "click":
                // With N, the Nth active button of that name (rows made from one prefab share it).
                Button button = p.Length > 2 ? PlayerLoop.AllComponents<Button>().Where(b => b.name == arg && b.isActiveAndEnabled)
                    .ElementAtOrDefault((int)Num(2, 1) - 1) : Find<Button>(arg, b => b.isActiveAndEnabled && b.interactable);
                // With N, the count is 1-based over active buttons in AllComponents order, and
                // anything past the end gives null; either way, a button that isn't interactable
                // is refused.
                if (button == null || !button.interactable)
                    return "no active button " + arg + "\n";
                button.onClick.Invoke();
                Step(1);
                break;
            case "hover":
                GameObject hovered = Find<Transform>(arg, t => t.gameObject.activeInHierarchy)?.gameObject;
                if (hovered == null)
                    return "no active " + arg + "\n";
                // Only components on the named object itself are told, each with a fresh
                // PointerEventData for the current EventSystem.
                foreach (IPointerEnterHandler h in hovered.GetComponents<Component>().OfType<IPointerEnterHandler>())
                    h.OnPointerEnter(new PointerEventData(EventSystem.current));
                Step(1);
                break;
            case "set":
                Slider slider = Find<Slider>(arg, s => s.isActiveAndEnabled);
                Dropdown dropdown = Find<Dropdown>(arg, d => d.isActiveAndEnabled);
                // When a slider and a dropdown share the name, the slider wins; the dropdown value
                // is truncated, so 2.7 selects option 2.
                if (slider != null)
                    slider.value = Num(2, 0);
                else if (dropdown != null)
                    dropdown.value = (int)Num(2, 0);
                else
                    return "no active slider or dropdown " + arg + "\n";
                Step(1);
                break;
            case "screen": return Screen();
            case "where":
                // Active objects are tried first, then any object of that name, so an inactive
                // one's position can still be reported.
                Transform t = Find<Transform>(arg, x => x.gameObject.activeInHierarchy) ?? Find<Transform>(arg, x => true);
                if (t == null)
                    return arg + ": none\n";
                return string.Format(CultureInfo.InvariantCulture, "{0}: position {1} rotation {2} {3}\n",
                    arg, t.position, t.eulerAngles, t.gameObject.activeInHierarchy ? "active" : "inactive");
            default: return "unknown command " + p[0] + "\n";
        }
        return "";
    }

    /// <summary>
    /// Names match KeyCode members ignoring case; a missing or unknown name throws from Enum.Parse.
    /// </summary>
    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    public static void Wait(float seconds)
    {
        // Rounds to whole frames with a floor of one: 0.1 s is 6 frames, and 0 s is still 1.
        Step(Mathf.Max(1, Mathf.RoundToInt(seconds / Frame)));
    }

    static void Step(int frames)
    {
        for (int i = 0; i < frames && !Quit; i++)
            PlayerLoop.Frame(Frame);
    }

    /// <summary>A finger on the element's centre, held for the given time, then lifted.</summary>
    static void Touch(string name, float seconds)
    {
        RectTransform rt = Find<RectTransform>(name, r => r.gameObject.activeInHierarchy);
        // A missing or inactive element is skipped with no frames stepped and no output.
        if (rt == null)
            return;
        Vector2 centre = WGame.RectTransformToScreenSpace(rt).center;
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Frame));
        // Runs frames + 1 steps: Began first, Ended last, Stationary between, so the shortest
        // touch is Began then Ended.
        for (int i = 0; i <= frames && !Quit; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames ? TouchPhase.Ended : TouchPhase.Stationary;
            Input.SetTouches(new[] { new UnityEngine.Touch { fingerId = 0, position = centre, phase = phase, radius = 10f } });
            Step(1);
        }
        Input.SetTouches(new UnityEngine.Touch[0]);
    }

    /// <summary>
    /// n fingers on the screen at the point: new ones go down, ones already down move there, ones
    /// past n lift; the rest stay down (not moving) after the given seconds, until the next call.
    /// </summary>
    static void Fingers(int n, Vector2 point, float seconds)
    {
        // The array is sized for the larger of n and the fingers already down, so fingers past n
        // get one Ended frame.
        var touches = new UnityEngine.Touch[Mathf.Max(n, fingers.Length)];
        for (int i = 0; i < touches.Length; i++)
        {
            Vector2 from = i < fingers.Length ? fingers[i].position : point;
            // With one finger at (50,50), calling with n 2 at (100,200) makes finger 0 Moved with
            // delta (50,150) and finger 1 Began.
            TouchPhase phase = i >= n ? TouchPhase.Ended : i >= fingers.Length ? TouchPhase.Began : from != point ? TouchPhase.Moved : TouchPhase.Stationary;
            touches[i] = new UnityEngine.Touch { fingerId = i, position = i < n ? point : from, deltaPosition = i < n ? point - from : Vector2.zero, phase = phase, radius = 10f };
        }
        Input.SetTouches(touches);
        Step(1);
        fingers = new UnityEngine.Touch[n];
        for (int i = 0; i < n; i++)
            fingers[i] = new UnityEngine.Touch { fingerId = i, position = point, phase = TouchPhase.Stationary, radius = 10f };
        Input.SetTouches(fingers);
        // One frame is already spent, so 0.5 s steps 29 more; with 0 seconds the count is negative
        // and Step does nothing.
        Step(Mathf.RoundToInt(seconds / Frame) - 1);
    }

    /// <summary>The first scene object of that name (active ones first) carrying a T that passes the test.</summary>
    public static T Find<T>(string name, Func<T, bool> test) where T : Component
    {
        // OrderBy is stable, so AllComponents order decides among active matches and then among
        // inactive ones; the result is null when nothing matches.
        return PlayerLoop.AllComponents<T>().Where(c => c.name == name && test(c))
            .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
    }

    /// <summary>What a player sees: the open menus, each active Text, slider, dropdown and Image fill.</summary>
    public static string Screen()
    {
        var s = new StringBuilder();
        var menus = PlayerLoop.AllComponents<WMenu>().Where(m => m.isActiveAndEnabled && m.isMenu).Select(m => m.name);
        s.Append("menus: ").Append(string.Join(", ", menus)).Append('\n');
        foreach (Text text in PlayerLoop.AllComponents<Text>().Where(x => x.isActiveAndEnabled && !string.IsNullOrEmpty(x.text)))
            s.Append(text.name).Append(": ").Append(text.text).Append('\n');
        foreach (Slider slider in PlayerLoop.AllComponents<Slider>().Where(x => x.isActiveAndEnabled))
            s.Append(slider.name).Append(" slider: ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
        foreach (Dropdown dropdown in PlayerLoop.AllComponents<Dropdown>().Where(x => x.isActiveAndEnabled))
            s.Append(dropdown.name).Append(" dropdown: ").Append(dropdown.options[dropdown.value].text).Append('\n');
        // Full images (fillAmount 1) are left out, so only partly filled ones are listed.
        foreach (Image image in PlayerLoop.AllComponents<Image>().Where(x => x.isActiveAndEnabled && x.fillAmount < 1f))
            s.Append(image.name).Append(" fill: ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
        foreach (StandaloneInputModule module in PlayerLoop.AllComponents<StandaloneInputModule>().Where(x => x.isActiveAndEnabled))
            s.Append("input module: ").Append(module.horizontalAxis).Append(", ").Append(module.submitButton).Append('\n');
        return s.ToString();
    }
}
