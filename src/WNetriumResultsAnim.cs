/*
 * Animator and text labels that the results screens write their figures into.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class WNetriumResultsAnim
{
    public Animator anim;
    public Text score;
    public Text tags;
    public Text throwups;
    public Text pieces;
    public Text unfinished;
    public Text missions;
    public Text healthBonus;
}
