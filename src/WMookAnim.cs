/*
 * Forwards the Animator IK callback to WMook and plays one of two step sounds through audioSource
 * when S_Step1 or S_Step2 is called.
 */
using UnityEngine;

public class WMookAnim : MonoBehaviour
{
    public WMook mook;
    public AudioSource audioSource;
    public WSoundEffect step1;
    public WSoundEffect step2;
    void OnAnimatorIK()
    {
        if (mook != null)
            mook.OnAnimatorIK(0);
    }
    public void S_Step1()
    {
        WAudio.PlaySound(step1, audioSource);
    }
    public void S_Step2()
    {
        WAudio.PlaySound(step2, audioSource);
    }
}
