/*
 * Drives the credits animation. NextCard advances through the cards array, writing both text
 * fields and firing the card trigger. Past the last card it plays the final state, waits for the
 * next input, fades out and loads the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[System.Serializable]
public class WNetriumCreditsCard {
    [TextArea]
    public string card1;
    [TextArea]
    public string card2;
}

public class WNetriumCredits : MonoBehaviour {

    public Animator anim;
    public Text card1;
    public Text card2;
    public WNetriumCreditsCard[] cards;
    int currentCard = 0;

    public WMultiInput next;

    public void Play()
    {
        anim.SetTrigger("Triggers/Credits");
    }

    public void PlayMusic()
    {
        anim.SetTrigger("Triggers/Music");
    }

    public void NextCard()
    {
        // The index is raised before it is used, so index 0 is never written here and the first
        // call shows cards[1].
        currentCard++;

        // If we're at the end, jump to final.
        if (currentCard >= cards.Length)
        {
            Final();
        }
        // Otherwise, cut to new card.
        else
        {
            card1.text = cards[currentCard].card1;
            card2.text = cards[currentCard].card2;

            anim.SetTrigger("Triggers/Card");
        }
    }

    public void Final()
    {
        anim.Play("final", 0);
        StartCoroutine(End());
    }

    IEnumerator End()
    {
        yield return new WaitUntil(() => next.WasPressed());
        anim.SetTrigger("Triggers/Music");
        yield return WGame.game.stuff.fader.StartCoroutine(WGame.game.stuff.fader.DoFade(5.0f));
        WGame.game.LoadScene("mainMenu");
    }
}
