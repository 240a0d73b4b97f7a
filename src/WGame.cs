using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The one game controller of the run (tagged "GameController", placed in the start scene). It
/// survives scene loads, keeps the chosen mode, rider and level, loads scenes and starts levels.
/// </summary>
public class WGame : MonoBehaviour
{
    // The order is the serialized order of WNetriumLevel.mode and WModeTogglable.appearIn.
    public enum WGameMode
    {
        adventure,
        challenge,
        race,
        free
    }

    public static WGame game;
    public static Resolution nativeRes;

    public WGameMode gameMode;
    public WInput input;
    public WAudio sound;
    public WDebug debug;
    public WGameStuff stuff;

    // Rider prefab picked in the menu; the level spawns it.
    public WRider rider;
    public WNetriumSystem systemPrefab;

    public WNetriumLevel episodeLevel;
    public string episodeIntroScene;
    public string episodeEndingScene;

    // Seconds of the fade out before a fading load.
    public float fadeTime = 1f;

    // The level last loaded, and whether the scene being loaded is that level.
    WNetriumLevel level;
    bool startLevel;

    void Awake()
    {
        game = this;
        DontDestroyOnLoad(gameObject);
        nativeRes = Screen.currentResolution;
        WMenu.previousMenus = new List<WMenu>();
        WMenu.currentMenu = null;
        SceneManager.sceneLoaded += SceneLoaded;

        // Debug mode picks the save file here; the menu's LoadGame then leaves the file alone.
        if (debug.debugMode)
        {
            WNetriumAdventure.gameFile = debug.gameFile;
            WNetriumAdventure.newGame = debug.newGame;
        }
    }

    /// <summary>
    /// Goes on to the main menu unless sceneSpecific keeps the scene this object was placed in.
    /// </summary>
    void Start()
    {
        if (!debug.sceneSpecific)
        {
            LoadScene("mainMenu");
        }
    }

    void Update()
    {
        WMenu.MenuUpdate();

        // Stopping disables the music, so it only plays again if something restarts it.
        if (debug.noMusic && sound.music.enabled)
        {
            sound.music.Stop();
        }
    }

    public void LoadScene(string scene, bool fade = false)
    {
        StartCoroutine(Load(scene, fade, false));
    }

    public void LoadLevel(WNetriumLevel level, bool fade)
    {
        this.level = level;
        StartCoroutine(Load(level.sceneName, fade, true));
    }

    public void ReloadLevel()
    {
        StartCoroutine(Load(level.sceneName, false, true));
    }

    public void LaunchIntro()
    {
        LoadScene(episodeIntroScene, true);
    }

    /// <summary>
    /// Menus may load while the game is paused or slowed, so time is put back to normal, and the
    /// pooled objects of the old scene are dropped.
    /// </summary>
    IEnumerator Load(string scene, bool fade, bool isLevel)
    {
        if (fade)
        {
            yield return StartCoroutine(stuff.fader.DoFade(fadeTime, false));
        }
        Time.timeScale = 1f;
        WGameStuff.pooling.Flush();
        startLevel = isLevel;
        SceneManager.LoadScene(scene);
    }

    void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // A handler left over from an earlier game object does nothing.
        if (game != this)
        {
            return;
        }
        if (scene.name == "mainMenu")
        {
            sound.music.GetOptionsSlider();
        }
        if (startLevel)
        {
            startLevel = false;
            StartLevel();
        }
    }

    /// <summary>
    /// Spawns the system and the rider at the start point; PreInit must pass before PlayerInit.
    /// </summary>
    void StartLevel()
    {
        WNetriumStartPoint startPoint = GameObject.FindWithTag("Start Point").GetComponent<WNetriumStartPoint>();
        Transform sp = startPoint.transform;
        WNetriumSystem system = Instantiate(systemPrefab, sp.position, sp.rotation);
        system.rider = Instantiate(rider, sp.position, sp.rotation);
        system.PreInit();
        if (system.allOK)
        {
            system.PlayerInit(startPoint);
        }
    }

    /// <summary>
    /// Returns a when cond is false and b when it is true.
    /// </summary>
    public static T BoolFork<T>(bool cond, T a, T b)
    {
        return cond ? b : a;
    }

    /// <summary>
    /// Lowers value by one unit every given seconds, stopping at exactly 0.
    /// </summary>
    public static float Countdown(float value, float seconds)
    {
        return Mathf.Max(0f, value - Time.deltaTime / seconds);
    }

    // Drops the world y; the length is kept.
    public static Vector3 Flatten(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    // Drops the part along t's up axis; the rest is kept.
    public static Vector3 Flatten(Vector3 v, Transform t)
    {
        return Vector3.ProjectOnPlane(v, t.up);
    }

    // Seconds as a clock, 75.5 gives "1:15.50".
    public static string ToMinutes(float seconds)
    {
        int hundredths = Mathf.RoundToInt(Mathf.Max(0f, seconds) * 100f);
        return string.Format("{0}:{1:00}.{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
    }

    /// <summary>
    /// A random int in [min, max) other than but; min when the range is empty, the only value when
    /// it holds one.
    /// </summary>
    public static int RandomBut(int min, int max, int but)
    {
        if (max - min < 2)
        {
            return min;
        }
        if (but < min || but >= max)
        {
            return Random.Range(min, max);
        }
        int r = Random.Range(min, max - 1);
        return r < but ? r : r + 1;
    }

    public static void EnableMouse(bool enable)
    {
        Cursor.visible = enable;
        Cursor.lockState = enable ? CursorLockMode.None : CursorLockMode.Locked;
    }

    // Euler angles arrive as 0..360, so angles past 180 are made negative before clamping.
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle > 180f)
        {
            angle -= 360f;
        }
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// The touch's offset from origin in stick radii (a tenth of the screen height), not clamped.
    /// </summary>
    public static Vector3 TouchFromPoint(Touch t, Vector2 origin)
    {
        return (t.position - origin) / (Screen.height * 0.1f);
    }

    // For an overlay canvas, where a UI element's world position is in pixels.
    public static Rect RectTransformToScreenSpace(RectTransform r)
    {
        Vector2 size = Vector2.Scale(r.rect.size, r.lossyScale);
        return new Rect((Vector2)r.position - Vector2.Scale(size, r.pivot), size);
    }

    /// <summary>
    /// Waits lifetime seconds, then destroys the object or gives it back to the pool.
    /// </summary>
    public static IEnumerator Live(GameObject o, float lifetime, bool destroy)
    {
        yield return new WaitForSeconds(lifetime);
        if (destroy)
        {
            Destroy(o);
        }
        else
        {
            WGameStuff.pooling.Pool(o);
        }
    }

    // 1 at 60 frames a second.
    public static float DeltaTimesSixty()
    {
        return Time.deltaTime * 60f;
    }
}
