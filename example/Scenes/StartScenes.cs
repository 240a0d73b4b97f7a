/*
 * Builds the prestart scene's single PreStart object and the start scene's game object, which
 * carries WGame, WAudio and WGameStuff. Start tags the object "GameController", the tag
 * OnlineScene looks up to reach WGame. It fills WGame with input bindings, debug switches, the
 * system prefab, and the episode's level and story scene names. It then builds the music player
 * and its on-screen labels, and finally the fader and pool. Keys and Bind are public so other
 * builders can make key-bound inputs, as StoryScenes does with Return.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first two scenes: prestart (PreStart loads start) and start, holding the game object that
/// lives for the whole run: WGame with its input devices, audio, debug switches, fader and pool.
/// </summary>
public static class StartScenes
{
    public static void PreStart()
    {
        Make.Obj("PreStart").AddComponent<PreStart>();
    }

    public static void Start()
    {
        GameObject go = Make.Obj("Game");
        // FindWithTag("GameController") reaches WGame through this tag, so it is set before anyone
        // looks.
        go.tag = "GameController";
        WGame game = go.AddComponent<WGame>();
        Bind(game.input);
        game.debug = new WDebug();
        game.systemPrefab = SystemPrefab.Prefab();
        // "city", "intro" and "ending" must match names registered in Scenes.Register.
        game.episodeLevel = new WNetriumLevel { sceneName = "city", mode = WGame.WGameMode.adventure };
        game.episodeIntroScene = "intro";
        game.episodeEndingScene = "ending";

        WAudio audio = go.AddComponent<WAudio>();
        // The audio and the game each hold a reference to the other.
        audio.game = game;
        game.sound = audio;
        audio.self = Make.Part<AudioSource>("sfx", go.transform);
        WMusic music = audio.music;
        music.source = Make.Part<AudioSource>("music", go.transform);
        music.playlist.Add(Song("Night Lines", "Kaori Ueno", 180f));
        music.playlist.Add(Song("Spraycan Funk", "The Rail Kids", 200f));
        music.playlist.Add(Song("Low Sun", "Mika Ardent", 160f));
        // The volume and the slider both start at 1, so they begin in step.
        music.volume = 1f;
        // Each control is bound to one key through Keys.
        music.skipTrack = Keys(KeyCode.M);
        music.volumeUp = Keys(KeyCode.PageUp);
        music.volumeDown = Keys(KeyCode.PageDown);
        Transform musicUI = Make.Obj("musicUI", go.transform).transform;
        music.title = Make.Label("songTitle", musicUI);
        music.artist = Make.Label("songArtist", musicUI);
        music.volumeSlider = Make.Part<Slider>("musicVolume", musicUI);
        music.volumeSlider.value = 1f;
        music.titleAnim = Make.Part<Animator>("musicAnim", musicUI);
        audio.universalSounds.name = "universal";
        audio.universalSounds.sounds = new[] { SystemPrefab.Sound("select", 0.3f), SystemPrefab.Sound("swoosh", 0.3f), SystemPrefab.Sound("back", 0.3f), SystemPrefab.Sound("start", 0.3f) };

        WGameStuff stuff = go.AddComponent<WGameStuff>();
        game.stuff = stuff;
        stuff.fader = Make.Part<WFader>("fader", go.transform);
        // The fader's Animator sits on the fader's own object.
        stuff.fader.anim = stuff.fader.gameObject.AddComponent<Animator>();
        stuff.pool = Make.Part<WPoolManager>("pool", go.transform);
    }

    static WSong Song(string title, string artist, float length)
    {
        return new WSong { clip = Make.Clip(title, length), title = title, artist = artist, volume = 1f };
    }

    /// <summary>
    /// Gives one WButton per key, in order, with the other four slots null; no keys gives an empty
    /// button array.
    /// </summary>
    public static WMultiInput Keys(params KeyCode[] keys)
    {
        WButton[] buttons = new WButton[keys.Length];
        for (int i = 0; i < keys.Length; i++)
            buttons[i] = new WButton { key = keys[i] };
        return new WMultiInput(buttons, null, null, null, null);
    }

    /// <summary>
    /// The input devices RiderInput reads by index: keyboard keys (jump Space, dash and tagPress X,
    /// turn Z, tag T, the mouse set, pause Escape), the arrow d-pad, pad buttons, triggers and
    /// sticks (named axes; index 3 and axes 2, 3 are Android's).
    /// </summary>
    public static void Bind(WInput input)
    {
        // Slots by index: 0 Space, 1 X, 2 Z, 3 T, 4 to 7 the mouse buttons, 8 Escape.
        input.keys = new[]
        {
            new WButton { key = KeyCode.Space }, new WButton { key = KeyCode.X }, new WButton { key = KeyCode.Z },
            new WButton { key = KeyCode.T }, new WButton { key = KeyCode.Mouse0 }, new WButton { key = KeyCode.Mouse1 },
            new WButton { key = KeyCode.Mouse2 }, new WButton { key = KeyCode.Mouse3 }, new WButton { key = KeyCode.Escape },
        };
        input.DPads = new[]
        {
            new WDPad
            {
                // On each axis, right and up are the positive keys.
                x = new WAxis { positive = KeyCode.RightArrow, negative = KeyCode.LeftArrow },
                y = new WAxis { positive = KeyCode.UpArrow, negative = KeyCode.DownArrow },
            },
        };
        // Pad button 7 takes index 4, directly after buttons 0 to 3.
        input.buttons = new[]
        {
            new WButton { key = KeyCode.JoystickButton0 }, new WButton { key = KeyCode.JoystickButton1 },
            new WButton { key = KeyCode.JoystickButton2 }, new WButton { key = KeyCode.JoystickButton3 },
            new WButton { key = KeyCode.JoystickButton7 },
        };
        // Indexes 0 and 1 are the standard triggers, 2 and 3 the Android ones.
        input.axes = new[]
        {
            new WAxis { axis = "Left Trigger" }, new WAxis { axis = "Right Trigger" },
            new WAxis { axis = "Android Left Trigger" }, new WAxis { axis = "Android Right Trigger" },
        };
        // The three pad sticks come first; the Android stick is index 3.
        input.sticks = new[]
        {
            new WStick { xAxis = "Pad Horizontal", yAxis = "Pad Vertical" }, new WStick { xAxis = "Pad Horizontal 2", yAxis = "Pad Vertical 2" },
            new WStick { xAxis = "Pad Horizontal 3", yAxis = "Pad Vertical 3" }, new WStick { xAxis = "Android Horizontal", yAxis = "Android Vertical" },
        };
    }
}
