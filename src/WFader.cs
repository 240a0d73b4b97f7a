/*
 * Sets the animator speed to 1/seconds (2 s gives 0.5), fires a "Fade/" trigger, then waits that
 * long in real time, ignoring time scale.
 */
using UnityEngine;
using System.Collections;

public class WFader : MonoBehaviour
{

    public Animator anim;

    public void Fade(float seconds, bool fadeIn = false) {
        StartCoroutine(DoFade(seconds, fadeIn));
    }

    public IEnumerator DoFade(float seconds, bool fadeIn = false) {
        anim.speed = 1.0f / seconds;
        Action("Fade/" + WGame.BoolFork(fadeIn, "Out", "In"));

        yield return new WaitForSecondsRealtime(seconds);
    }

    public void Action(string action) {
        anim.SetTrigger("Triggers/" + action);
    }
}
