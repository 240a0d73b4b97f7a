/*
 * Hides the HUD and the rider, disables the game camera and blocks pausing while a dialogue window
 * is open. PlaySequence then plays each dialogue in order and calls End, which undoes all of those
 * steps.
 */
using System.Collections;

/// <summary>
/// Manages input, animation, and sound for displaying dialogues as if they are in conversation with the player.
/// </summary>
public class WInGameDialogueWindow : WDialogueWindow {
    public WNetriumSystem system;
    public WCam gameCam;

    public override void Open () {
        gameObject.SetActive(true);
        system.Hud(false);
        system.rider.gameObject.SetActive(false);
        gameCam.enabled = false;
        system.state.canPause = false;
    }

    public override IEnumerator PlaySequence (WDialogueSequence sequence) {
        sequence.Enable(false);
        EnableCharacters(sequence, true);
        foreach (WDialogue dialogue in sequence.dialogue) {
            if (dialogue.onlyIf != string.Empty) {
                // The rider's name is compared with "(Clone)" removed, because objects made with
                // Instantiate carry that suffix.
                if (dialogue.onlyIf == system.rider.name.Replace("(Clone)",string.Empty)) {
                    yield return StartCoroutine(Play(dialogue, true));
                }
            }
            else {
                yield return StartCoroutine(Play(dialogue, true));
            }
        }
        EnableCharacters(sequence, false);
        End();
    }

    public override void End () {
        system.rider.gameObject.SetActive(true);
        gameCam.enabled = true;
        gameObject.SetActive(false);
        system.Hud(true);
        system.state.canPause = true;
    }
}
