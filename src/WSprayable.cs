/*
 * Tracks how much of a surface has been sprayed by the rider tagging it, and shows that progress
 * through material properties on itself and any linked surfaces. Spray adds progress; when it
 * reaches full, Done turns off the colliders and notifies the rider and the current mission. Undo
 * reverses all of that.
 */
using UnityEngine;

public class WSprayable : MonoBehaviour
{
    public MeshRenderer mesh;
    public int matIndex;

    public Collider[] colliders;

    [Range(0, 1)]
    public float sprayRate;
    [Range(0.05f, 30)]
    public float sprayTime = 1;
    [Range(0.05f, 30)]
    public Color sprayColour;

    public bool done;

    public WRider taggedBy;
    public WSprayable[] linkedTo;

    public void Awake()
    {
        MatUpdate(sprayRate);
    }

    public void Spray()
    {
        // Spray needs taggedBy to be set. Each call adds fixedDeltaTime/sprayTime times the
        // rider's speed factor; with a step of 0.02, sprayTime 1 and factor 1, it takes 50 calls
        // to fill.
        sprayRate = Mathf.Clamp01(sprayRate + Time.fixedDeltaTime / sprayTime * taggedBy.handling.tagging.speedFactor);
        if (sprayRate >= 1)
        {
            Done();
        }
        MatUpdate(sprayRate);
    }

    private void MatUpdate(float rate)
    {
        Material mat = mesh.materials[matIndex];
        mat.SetFloat("_Sprayed", rate);

        // colour match
        if (taggedBy)
        {
            sprayColour = taggedBy.handling.tagging.sprayColour;
        }

        mat.SetColor("_SprayColor", sprayColour);

        foreach(WSprayable linked in linkedTo)
        {
            // Linked surfaces take on this surface's tagger and rate, so they fill and change
            // colour together.
            linked.taggedBy = taggedBy;
            linked.MatUpdate(rate);
        }
    }

    private void Done(bool isDone = true)
    {
        done = isDone;
        foreach (Collider c in colliders)
        {
            // Disabling the colliders stops a finished surface from being sprayed again, and Undo
            // turns them back on.
            c.enabled = !isDone;
        }
        if(taggedBy != null)
        {
            taggedBy.RemoveSprayable(this);
            if (taggedBy.system.adventure.currentMission != null)
            {
                taggedBy.system.adventure.currentMission.Clear(transform);
            }
        }
    }

    public void Undo()
    {
        Done(false);
        sprayRate = 0;
        MatUpdate(0);
        taggedBy = null;
    }
}
