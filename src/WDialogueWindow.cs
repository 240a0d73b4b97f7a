/*
 * Drives the dialogue window: a single WDialogue or a WDialogueSequence plays as coroutines that
 * activate characters and props, fire animator triggers, move the camera, then type each paragraph
 * letter by letter and wait for input. A sequence enables the characters of all its dialogues up
 * front and disables them after the last one; a single dialogue does this itself. After its
 * paragraphs, each dialogue restores its props and passes onFinish to Call, and End hides the
 * window's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WDialogueCharacter
{

    public GameObject gameObject;

    public Animator anim;

    public WDialogueIK IK;

    public string action;

    public WDialogueTransform transform;
}

[System.Serializable]
public class WDialogue
{

    public bool autoAdvance;

    public string characterName;

    [TextArea()]
    public string text;

    public WDialogueCamera camera;

    public GameObject[] props;

    public GameObject[] disableDuring;

    public WDialogueCharacter[] characters;

    public WSpeechAnim[] speakers;

    public WSoundEffect[] sounds;

    public string onFinish;

    public string onlyIf;

    [HideInInspector]
    public List<string> paragraphs;

    public void GetParagraphs() {

        // Paragraphs are separated by a blank line, so "Hi\n\nBye" gives two paragraphs;
        // StringSplitOptions.None keeps empty pieces, so four newlines in a row give an empty
        // paragraph between.
        paragraphs = new List<string>(text.Split(new string[] { "\n\n" }, System.StringSplitOptions.None));
    }

    public void Action(Animator character, string action) {

        // The action name is prefixed, so "Wave" fires the trigger "Triggers/Wave".
        character.SetTrigger("Triggers/" + action);
    }

}

public class WDialogueWindow : MonoBehaviour
{

    public Camera cam;

    public Text characterName;

    public Text window;

    public GameObject bg;

    public AudioSource sound;

    public GameObject nextButton;

    public WMultiInput next;

    bool proceed;


    /// <summary>
    /// Dispatches a dialogue's onFinish string; any unmatched string, including an empty one, does
    /// nothing.
    /// </summary>
    public virtual void Call(string action) {

        switch (action) {
            case "gameStart":
            WGame.game.LoadLevel(WGame.game.episodeLevel, true);
            break;

            case "ending":
            var na = GameObject.FindObjectOfType<WNetriumAdventure>();
            na.GoToEnding();
            break;

            case "credits_music":
            var nc1 = GameObject.FindObjectOfType<WNetriumCredits>();
            nc1.PlayMusic();
            break;

            case "credits":
            var nc2 = GameObject.FindObjectOfType<WNetriumCredits>();
            nc2.Play();
            break;

            default:
            break;
        }
    }

    public virtual void Open() {
        gameObject.SetActive(true);
    }

    public virtual void Play(WDialogue dialogue) {
        Open();
        // Passing false makes the dialogue coroutine enable and disable its own characters and
        // close the window when done.
        StartCoroutine(Play(dialogue, false));
    }

    public virtual void Play(WDialogueSequence sequence) {
        Open();
        StartCoroutine(PlaySequence(sequence));
    }

    public virtual IEnumerator PlaySequence(WDialogueSequence sequence) {

        if (sequence.startTrigger && sequence.marker)
            sequence.Enable(false);

        EnableCharacters(sequence, true);

        // Yielding on each nested coroutine runs the dialogues strictly one after another, each
        // waiting for the player.
        foreach (WDialogue d in sequence.dialogue)
            yield return StartCoroutine(Play(d, true));

        EnableCharacters(sequence, false);

        End();
    }

    public void EnableCharacters(WDialogue d, bool enable) {

        foreach (WDialogueCharacter character in d.characters) {

            if (character.gameObject)
                character.gameObject.SetActive(enable);
        }
    }

    public void EnableCharacters(WDialogueSequence s, bool enable) {

        foreach (WDialogue d in s.dialogue) {
            EnableCharacters(d, enable);
        }
    }

    /// <summary>
    /// Order matters: scene setup, then camera move, then sounds, then text, so sounds start only
    /// after the camera has arrived.
    /// </summary>
    public virtual IEnumerator Play(WDialogue dialogue, bool sequence) {

        nextButton.SetActive(false);

        if (!sequence)
            EnableCharacters(dialogue, true);

        foreach (GameObject prop in dialogue.props)
            prop.SetActive(true);

        foreach (GameObject prop in dialogue.disableDuring)
            prop.SetActive(false);

        foreach (WDialogueCharacter character in dialogue.characters) {

            if (character.action != string.Empty)
                dialogue.Action(character.anim, character.action);

            if (character.IK)
                character.IK.components = character.transform;

            // Snaps the character's own GameObject to the stored pose before any text appears.
            if (character.transform.posAndRot != null) {

                character.gameObject.transform.position = character.transform.posAndRot.position;
                character.gameObject.transform.rotation = character.transform.posAndRot.rotation;
            }
        }

        // Paragraphs are rebuilt from text on every play, so edits to text take effect the next
        // time.
        dialogue.GetParagraphs();

        window.text = string.Empty;
        characterName.text = dialogue.characterName;

        // A first paragraph of "$NOBG" hides the background and name before the camera move;
        // DisplayParagraph keeps them hidden for that paragraph.
        if (dialogue.paragraphs[0] == "$NOBG") {
            window.text = string.Empty;
            bg.SetActive(false);
            characterName.gameObject.SetActive(false);
        }

        if (dialogue.camera.camera)
            yield return MoveCamera(dialogue.camera);

        foreach (WSoundEffect s in dialogue.sounds)
            WAudio.PlaySound(s, sound);

        foreach (string paragraph in dialogue.paragraphs)
            yield return StartCoroutine(DisplayParagraph(paragraph, dialogue.speakers, dialogue.autoAdvance));

        EndDialogue(dialogue);

        if (!sequence) {
            EnableCharacters(dialogue, false);
            End();
        }
    }

    public virtual IEnumerator DisplayParagraph(string paragraph, WSpeechAnim[] speakers, bool autoAdvance) {

        foreach (WSpeechAnim speaker in speakers)
            speaker.Speak(true);

        bg.SetActive(true);
        characterName.gameObject.SetActive(true);

        window.text = string.Empty;

        if (paragraph == "$NOBG") {

            bg.SetActive(false);
            characterName.gameObject.SetActive(false);
            yield return null;
        }
        else {
            foreach (char c in paragraph.ToCharArray()) {

                window.text += c;

                // Adds one character per fixed update, so typing speed follows the physics
                // timestep rather than the frame rate.
                yield return new WaitForFixedUpdate();
            }
        }

        // The next button appears after typing even when autoAdvance skips the wait.
        nextButton.SetActive(true);

        foreach (WSpeechAnim speaker in speakers)
            speaker.Speak(false);

        // With autoAdvance the next paragraph starts as soon as typing finishes.
        if (!autoAdvance) {
            yield return new WaitUntil(() => {

                return Next();
            });
        }
    }

    public bool Next() {
        // The non-short-circuit | always evaluates next.WasPressed(); touch input counts only when
        // the first touch has just begun.
        return next.WasPressed() | (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began);
    }

    public virtual void EndDialogue(WDialogue dialogue) {

        // Reverses the setup in Play: props turned on are turned off and disableDuring objects
        // come back.
        foreach (GameObject prop in dialogue.props)
            prop.SetActive(false);

        foreach (GameObject prop in dialogue.disableDuring)
            prop.SetActive(true);

        Call(dialogue.onFinish);
    }

    public virtual void End() {
        gameObject.SetActive(false);
    }

    public IEnumerator MoveCamera(WDialogueCamera tCam) {

        float seconds = tCam.movementTime;
        Vector3 pos1 = cam.transform.position;
        Quaternion rot1 = cam.transform.rotation;
        float fov1 = cam.fieldOfView;

        Vector3 pos2 = tCam.camera.transform.position;
        Quaternion rot2 = tCam.camera.transform.rotation;
        float fov2 = tCam.camera.fieldOfView;

        // The curve is evaluated at the normalized time t / seconds, e.g. at 1 s of 2 s it reads
        // the curve at 0.5; when seconds is zero or negative the loop is skipped and the camera
        // snaps.
        for (float t = 0; t < seconds; t += Time.deltaTime) {

            cam.transform.position = Vector3.Lerp(pos1, pos2, tCam.movementCurve.Evaluate(t / seconds));
            cam.transform.rotation = Quaternion.Lerp(rot1, rot2, tCam.movementCurve.Evaluate(t / seconds));
            cam.fieldOfView = Mathf.Lerp(fov1, fov2, tCam.movementCurve.Evaluate(t / seconds));

            yield return null;
        }

        // The loop ends with t just under seconds, so the end pose is set exactly here.
        cam.transform.position = pos2;
        cam.transform.rotation = rot2;
        cam.fieldOfView = fov2;
    }
}
