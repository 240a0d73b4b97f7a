using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The adventure's story scenes and the dialogue parts the levels share: `intro` (New game; its
/// window's animation plays the sequence, whose last line calls gameStart) and `ending` (the
/// ending talk, then the credits: card after card on the credits clip's NextCard events, the final
/// card waiting for next). Dialogue next is Return.
/// </summary>
public static class StoryScenes
{
    public static void Intro()
    {
        Transform canvas = Make.Part<Canvas>("Canvas").transform;
        Camera shot = Make.Part<Camera>("introShot", null, new Vector3(0f, 6f, -20f));
        WDialogueSequence s = Make.Part<WDialogueSequence>("introSequence");
        s.dialogue = new[]
        {
            Line("Kite", "Another night in the city. The walls are bare again.\n\nThe crews say someone paints over every piece we make.", "", shot),
            Line("Nat", "Then we paint them faster than they can cover them.\n\nLet's ride.", "gameStart"),
        };
        Starter(Window<WDialogueWindow>(canvas, Make.Part<Camera>("introCam", null, new Vector3(0f, 10f, -40f))), s);
    }

    public static void Ending()
    {
        Transform canvas = Make.Part<Canvas>("Canvas").transform;
        WDialogueSequence s = Make.Part<WDialogueSequence>("endingSequence");
        s.dialogue = new[]
        {
            Line("Kite", "The Tin Titan is down and the walls are ours again.\n\nListen: the whole city is humming.", "credits_music"),
            Line("Nat", "Same time tomorrow?\n\nSame time tomorrow.", "credits"),
        };
        Starter(Window<WDialogueWindow>(canvas, Make.Part<Camera>("endingCam")), s);

        WNetriumCredits c = Make.Part<WNetriumCredits>("credits", canvas);
        c.card1 = Make.Label("card1", c.transform);
        c.card2 = Make.Label("card2", c.transform);
        c.cards = new[]
        {
            new WNetriumCreditsCard { card1 = "", card2 = "" },
            new WNetriumCreditsCard { card1 = "W", card2 = "a game of graffiti and skating" },
            new WNetriumCreditsCard { card1 = "Riders", card2 = "Nat, Zinnie and Jae" },
            new WNetriumCreditsCard { card1 = "Music", card2 = "Kaori Ueno, The Rail Kids, Mika Ardent" },
            new WNetriumCreditsCard { card1 = "Thanks for playing", card2 = "" },
        };
        c.next = StartScenes.Keys(KeyCode.Return);
        c.anim = c.gameObject.AddComponent<Animator>();
        AnimationClip roll = new AnimationClip("credits", 2f * c.cards.Length);
        for (int i = 1; i <= c.cards.Length; i++)
            roll.AddEvent(new AnimationEvent { functionName = "NextCard", time = 2f * i });
        c.anim.AddState("credits", roll);
        c.anim.AddState("final", new AnimationClip("final", 1f));
        c.anim.AddTransition("Triggers/Credits", "credits");
    }

    /// <summary>The window's start-up clip: an event at 0 s calls PlaySequence with the sequence.</summary>
    static void Starter(WDialogueWindow w, WDialogueSequence s)
    {
        w.gameObject.SetActive(true);
        Animator a = w.gameObject.AddComponent<Animator>();
        a.clip = new AnimationClip("start", 1f);
        a.clip.AddEvent(new AnimationEvent { functionName = "PlaySequence", objectReferenceParameter = s });
    }

    /// <summary>A dialogue window (inactive until opened): name, text, background, next prompt.</summary>
    public static T Window<T>(Transform canvas, Camera cam) where T : WDialogueWindow
    {
        T w = Make.Part<T>("dialogueWindow", canvas);
        w.cam = cam;
        w.bg = Make.Part<Image>("dialogueBG", w.transform).gameObject;
        w.characterName = Make.Label("characterName", w.transform);
        w.window = Make.Label("dialogueText", w.transform);
        w.sound = Make.Part<AudioSource>("dialogueAudio", w.transform);
        w.nextButton = Make.Label("nextPrompt", w.transform, "[Return]").gameObject;
        w.next = StartScenes.Keys(KeyCode.Return);
        w.gameObject.SetActive(false);
        return w;
    }

    /// <summary>One line: its speaker, paragraphs (blank-line separated), onFinish call, camera shot and cast.</summary>
    public static WDialogue Line(string speaker, string text, string onFinish = "", Camera shot = null,
        WDialogueCharacter[] characters = null, WSpeechAnim[] speakers = null)
    {
        return new WDialogue
        {
            characterName = speaker, text = text, onFinish = onFinish, onlyIf = "",
            camera = new WDialogueCamera { camera = shot, movementTime = 0.5f },
            props = new GameObject[0], disableDuring = new GameObject[0], sounds = new WSoundEffect[0],
            characters = characters ?? new WDialogueCharacter[0], speakers = speakers ?? new WSpeechAnim[0],
        };
    }
}
