/*
 * Shows a hint by writing its stored text into a shared UI Text and playing its sound through the
 * given audio source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WNetriumTutorialHint : MonoBehaviour
{
    public Text tutorialText;
    [TextArea]
    public string text;
    public WSoundEffect hintSound;
    public AudioSource audioSource;
    public void Hint()
    {
        tutorialText.text = text;
        WAudio.PlaySound(hintSound, audioSource);
    }
    IEnumerator DisableThenEnable(float seconds = 10)
    {
        gameObject.SetActive(false);
        yield return new WaitForSeconds(seconds);
        gameObject.SetActive(true);
    }
}
