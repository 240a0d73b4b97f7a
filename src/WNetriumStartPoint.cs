/*
 * Spawn marker carrying a start velocity and a start animation.
 */
using UnityEngine;

public class WNetriumStartPoint : MonoBehaviour
{
    public Vector3 startVelocity;

    public Animator anim;

    public void Animate()
    {
        anim.SetTrigger("Triggers/Animate");
    }
}
