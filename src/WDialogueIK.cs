using UnityEngine;

/// <summary>
/// Turns a dialogue character's head toward the lookAt of its current placement.
/// </summary>
public class WDialogueIK : MonoBehaviour
{
    public WDialogueTransform components;

    void OnAnimatorIK()
    {
        if (components != null && components.lookAt != null)
        {
            Animator anim = GetComponent<Animator>();
            anim.SetLookAtWeight(1f, 0f, 1f);
            anim.SetLookAtPosition(components.lookAt.position);
        }
    }
}
