/*
 * Cycles a speech layer through random animator states on a timer to make mouth movement look like
 * talking.
 */
using UnityEngine;

public class WSpeechAnim : MonoBehaviour
{
    public Animator anim;
    public int speechLayer;
    public string[] speechStates;
    public float updateRate;
    private float t;
    private int state;

    private void Update()
    {
        t += Time.deltaTime;
        if (t >= updateRate)
        {
            t = 0;
            int oldState = state;
            if (speechStates.Length > 1)
                while (oldState == state)
                    state = Random.Range(0, speechStates.Length);
            anim.Play(speechStates[state], speechLayer);
        }
    }

    public void Speak(bool enable)
    {
        anim.SetLayerWeight(speechLayer, WGame.BoolFork(enable, 0, 1));
    }
}
