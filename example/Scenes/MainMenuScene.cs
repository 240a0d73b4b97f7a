/*
 * Builds the main menu scene in code: a canvas root holding WNetriumMainMenu, an event system
 * whose keyboard and pad input modules are handed to WInputModuleManager, and six menus made
 * through SystemPrefab.Menu. Buttons are made by Make.Button with persistent onClick listeners, so
 * a click invokes a named menu method with a fixed argument. Most go through the menu's Call, with
 * the button's own name as the string. Order matters: the event system must exist before the menus
 * that take it, and the riders menu's first selection is read from the list RiderList returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The main menu scene: WNetriumMainMenu with its menus and wired buttons, the options' sliders
/// and dropdowns, the file slots, the rider data, the levels and the five scoreboards.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        GameObject root = Make.Obj("MainMenu");
        root.AddComponent<Canvas>();
        WNetriumMainMenu menu = root.AddComponent<WNetriumMainMenu>();

        // The event system is made first because every SystemPrefab.Menu call below is given it.
        GameObject esObject = Make.Obj("EventSystem");
        EventSystem es = esObject.AddComponent<EventSystem>();
        WInputModuleManager modules = esObject.AddComponent<WInputModuleManager>();
        StandaloneInputModule keyboard = esObject.AddComponent<StandaloneInputModule>();
        // Both modules share one type; this second one is switched to the pad's axis and button
        // names, while the first keeps its defaults and serves the keyboard.
        StandaloneInputModule pad = esObject.AddComponent<StandaloneInputModule>();
        pad.horizontalAxis = "Pad Horizontal";
        pad.verticalAxis = "Pad Vertical";
        pad.submitButton = "Pad Submit";
        pad.cancelButton = "Pad Cancel";
        modules.modules = new[] { keyboard, pad };
        modules.axisDeadZone = 0.5f;

        WNetriumMainMenuElements m = menu.menus;
        m.title = SystemPrefab.Menu("title", root.transform, es);
        m.options = SystemPrefab.Menu("options", root.transform, es);
        m.adventure = SystemPrefab.Menu("adventure", root.transform, es);
        m.challenge = SystemPrefab.Menu("challenge", root.transform, es);
        m.riders = SystemPrefab.Menu("riders", root.transform, es);
        m.credits = SystemPrefab.Menu("credits", root.transform, es);

        // Each title button's name is also the string it passes to Call, so renaming a button
        // changes what it asks the menu to do.
        Transform t = m.title.transform;
        m.title.firstSelected = Call("mode_adventure", t, menu).gameObject;
        Call("mode_challenge", t, menu);
        Call("mode_tutorial", t, menu);
        Call("mode_free", t, menu);
        Call("options", t, menu);
        Call("credits", t, menu);
        Call("quit", t, menu);
        // The level select shown by the "Levels" animation, under the title.
        Transform levels = Make.Obj("levels", t).transform;
        // Button index i is the argument to SelectLevel and lines up with menu.levels below: 0 is
        // level_tutorial, the city forced into free mode; 1 is level_city, the city with no forced
        // mode. A new button needs a matching entry.
        for (int i = 0; i < 2; i++)
        {
            Button level = Make.Button(i == 0 ? "level_tutorial" : "level_city", levels, menu, "SelectLevel", i);
            // This listener is added after the SelectLevel one, so a click carries both the level
            // choice and the move to the riders menu.
            level.onClick.AddPersistentListener(menu, "Call", "toRiders");
            WNetriumMenuItem item = level.gameObject.AddComponent<WNetriumMenuItem>();
            item.menu = menu;
            item.callOnSelect = "sound1";
        }
        // Its back button hides the level select again.
        Call("backToMain", levels, menu);
        menu.levels = new[]
        {
            new WNetriumLevel { sceneName = "city", forceMode = true, mode = WGame.WGameMode.free },
            new WNetriumLevel { sceneName = "city" },
        };

        // Options.
        t = m.options.transform;
        WNetriumMainMenuSettings s = menu.settings;
        // Both sliders start at 1, and their listener passes the slider itself, so the menu's
        // handler reads the new value from it.
        s.volume = Slider("volume", t, menu, "ChangeVolume", 1f);
        s.resolution = Slider("resolution", t, menu, "ChangeResolution", 1f);
        // Option indices follow argument order: framerate 0 is "Unlimited", 1 is "60", 2 is "30".
        s.targetFramerate = Dropdown("framerate", t, menu, "ChangeFramerate", "Unlimited", "60", "30");
        s.controllerProfile = Dropdown("controllerProfile", t, menu, "ChangeControllerProfile", "xbox", "ctrl");
        m.options.firstSelected = s.volume.gameObject;
        Call("back", t, menu);

        t = m.credits.transform;
        Make.Label("creditsText", t, "Game by the W team. Music by its artists.");
        m.credits.firstSelected = Call("back", t, menu).gameObject;

        // Adventure: three file slots (index 0 is unused, as DataCheck counts from 1).
        t = m.adventure.transform;
        // Four entries so that slots 1 to 3 are indexed by the same i passed to NewGame and
        // LoadGame; entry 0 is a bare file with no buttons, which keeps the array free of nulls.
        m.files = new WNetriumFile[4];
        m.files[0] = new WNetriumFile();
        for (int i = 1; i <= 3; i++)
        {
            Transform slot = Make.Obj("file" + i, t).transform;
            Button newGame = Make.Button("new" + i, slot, menu, "NewGame", i);
            // Only the first slot's new-game button is selected when the adventure menu opens.
            if (i == 1)
                m.adventure.firstSelected = newGame.gameObject;
            m.files[i] = new WNetriumFile
            {
                loadButton = Make.Button("load" + i, slot, menu, "LoadGame", i),
                clearIndicator = Make.Part<Image>("cleared" + i, slot),
            };
        }
        Call("backToMain", t, menu);

        t = m.challenge.transform;
        // The challenge names c_25 to c_race go to Call unchanged, like the title buttons.
        m.challenge.firstSelected = Call("c_25", t, menu).gameObject;
        Call("c_50", t, menu);
        Call("c_100", t, menu);
        Call("c_all", t, menu);
        Call("c_race", t, menu);
        Call("backToMain", t, menu);

        // Riders: an icon each (selecting it shows the rider), next, previous, launch, back.
        t = m.riders.transform;
        WNetriumRiderData data = root.AddComponent<WNetriumRiderData>();
        menu.riderData = data;
        // The list must be assigned before the next line reads entry 0, which is Nat's icon.
        data.riders = RiderList(menu, t);
        m.riders.firstSelected = data.riders[0].menuIcon;
        Call("r_next", t, menu);
        Call("r_prev", t, menu);
        Call("launch", t, menu);
        Call("backToLevel", t, menu);

        WNetriumMainMenuAnim anim = menu.anim;
        anim.animator = root.AddComponent<Animator>();
        // Three layers; the level select above is shown by the "Levels" one.
        anim.animator.layerNames = new List<string> { "Base", "Levels", "Riders" };
        RiderDetails(anim.riderDetails, root.transform);
        // The details panel starts hidden; since all its parts sit under this one parent, a single
        // SetActive covers them.
        anim.riderDetails.parent.SetActive(false);

        WNetriumScoreboards boards = root.AddComponent<WNetriumScoreboards>();
        boards.scoreboards = Scoreboards.Prefabs();
        menu.scoreboards = boards;
    }

    static Button Call(string call, Transform parent, WNetriumMainMenu menu)
    {
        return Make.Button(call, parent, menu, "Call", call);
    }

    /// <summary>
    /// The value is set before the listener is added, so the starting value is not sent to the menu
    /// through it.
    /// </summary>
    static Slider Slider(string name, Transform parent, WNetriumMainMenu menu, string method, float value)
    {
        Slider slider = Make.Part<Slider>(name, parent);
        slider.value = value;
        slider.onValueChanged.AddPersistentListener(menu, method, slider);
        return slider;
    }

    static Dropdown Dropdown(string name, Transform parent, WNetriumMainMenu menu, string method, params string[] options)
    {
        Dropdown dropdown = Make.Part<Dropdown>(name, parent);
        // Each option is appended in order, so the dropdown's index is the argument's position.
        foreach (string o in options)
            dropdown.options.Add(new Dropdown.OptionData(o));
        dropdown.onValueChanged.AddPersistentListener(menu, method, dropdown);
        return dropdown;
    }

    /// <summary>The three riders (Nat unlocked), their icons under parent calling the menu's Call.</summary>
    public static List<WNetriumRiderDataRider> RiderList(MonoBehaviour menu, Transform parent)
    {
        // The index handed to Rider picks Riders.Prefab(index), so list order must match prefab
        // order; only Nat is unlocked. Stats go speed, power, tricks, graffiti, so Jae's are 0.6,
        // 0.7, 0.9 and 0.5.
        return new List<WNetriumRiderDataRider>
        {
            Rider(menu, parent, 0, "Nat", new Color(1f, 0.4f, 0.2f, 1f), "Speed", 0.8f, 0.5f, 0.6f, 0.6f, true),
            Rider(menu, parent, 1, "Zinnie", new Color(0.4f, 1f, 0.5f, 1f), "Graffiti", 0.6f, 0.5f, 0.6f, 0.9f, false),
            Rider(menu, parent, 2, "Jae", new Color(0.3f, 0.5f, 1f, 1f), "Tricks", 0.6f, 0.7f, 0.9f, 0.5f, false),
        };
    }

    /// <summary>The chosen rider's name, specialty, symbol and bars.</summary>
    public static void RiderDetails(WNetriumMainMenuRiderAnim d, Transform parent)
    {
        d.parent = Make.Obj("riderDetails", parent);
        d.name = Make.Label("riderName", d.parent.transform);
        d.specialty = Make.Label("specialty", d.parent.transform);
        d.symbol = Make.Part<Image>("symbol", d.parent.transform);
        d.speed = Make.Part<Image>("speed", d.parent.transform);
        d.power = Make.Part<Image>("power", d.parent.transform);
        d.tricks = Make.Part<Image>("tricks", d.parent.transform);
        d.graffiti = Make.Part<Image>("graffiti", d.parent.transform);
    }

    static WNetriumRiderDataRider Rider(MonoBehaviour menu, Transform parent, int index, string name, Color colour,
        string specialty, float speed, float power, float tricks, float graffiti, bool unlocked)
    {
        // The icon name, for example "r_zinnie", is also the string sent to Call.
        GameObject icon = Make.Obj("r_" + name.ToLowerInvariant(), parent);
        icon.AddComponent<Image>();
        // The listener fires on Select rather than click, so moving onto an icon with keyboard or
        // pad is enough to run Call and show that rider.
        EventTrigger.Entry select = new EventTrigger.Entry { eventID = EventTriggerType.Select };
        select.callback.AddPersistentListener(menu, "Call", "r_" + name.ToLowerInvariant());
        icon.AddComponent<EventTrigger>().triggers.Add(select);
        // The model and the voice source are parented under the menu's transform, not under the
        // icon's parent; locked is the inverse of the unlocked argument.
        return new WNetriumRiderDataRider
        {
            locked = !unlocked,
            prefab = Riders.Prefab(index),
            model = Make.Obj(name + "Model", menu.transform),
            menuIcon = icon,
            name = name,
            colour = colour,
            symbol = new Sprite(new Rect(0, 0, 256, 128)),
            speed = speed,
            power = power,
            tricks = tricks,
            graffiti = graffiti,
            specialty = specialty,
            selectSound = SystemPrefab.Sound(name + " voice", 0.8f),
            audioSource = Make.Part<AudioSource>(name + "Voice", menu.transform),
        };
    }
}
