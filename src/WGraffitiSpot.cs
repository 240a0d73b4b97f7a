/// <summary>
/// Attach this to a sprite in the world to mark a possible graffiti start point.
/// 
/// Holds variables that determine its progress.
/// </summary>
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a spot that you can press the tag button at to start a graffiti minigame.
/// </summary>
public class WGraffitiSpot : MonoBehaviour {
    public SpriteRenderer[] sprites;
    public Transform[] markers;
    public bool markManually = false;
    public Texture2D alphaMask;
    public GraffitiSpotBar pattern;
    public Transform lockPoint;
    public bool overrideSprites;
    public Sprite[] stages;
    public List<WGraffitiSpot> linkedTo;
    public WRider taggedBy;
    public bool done;
    private Color alphaColour;
    public Color colour = Color.white;
    
    /// <summary>
    /// Cross-fading needs two sprites, so spots with fewer disable themselves. Otherwise Awake sets
    /// up links, materials, markers and the random pattern.
    /// </summary>
    void Awake () {
        if (sprites.Length < 2) {
            Debug.Log(name + " needs two sprite components for fading. Disabling.");
            gameObject.SetActive(false);
        }
        else {
            // Any back-link is removed first, so each link runs one way: the linked spot is
            // disabled and only follows this spot's progress through DecalUpdate.
            foreach (WGraffitiSpot spot in linkedTo) {
                if (spot.linkedTo.Contains(this) ) {
                    spot.linkedTo.Remove(this);
                }
                spot.ChildTo();
            }
            markers[0].gameObject.SetActive(false);
            sprites[0].material.SetTexture("_Mask2", alphaMask);
            sprites[1].material.SetTexture("_Mask2", alphaMask);
            sprites[0].material.color = colour;
            sprites[1].material.color = colour;
            if (!markManually) {
                RotInit();
            }
            lockPoint.gameObject.SetActive(false);
            pattern.Init();
        }
    }
    
    /// <summary>
    /// Turns a spot into a follower: it cannot be hit, shows no markers and counts as done.
    /// </summary>
    public void ChildTo () {
        Collider[] cols = gameObject.GetComponents<Collider>();
        foreach (Collider col in cols) {
            col.enabled = false;
        }
        Marker(false);
        done = true;
    }
    
    void RotInit () {
        Transform tf = markers[2];
        // mag is 0 when markers[2] faces sideways, as on a wall, and 1 when it faces straight up
        // or down. The marker turns by up to 45 degrees, and lockPoint blends toward
        // markers[2].up.
        float mag = Mathf.Abs(tf.forward.y);
        markers[1].RotateAround(tf.position, markers[1].forward, mag*45);
        lockPoint.forward = Vector3.Lerp(lockPoint.forward, tf.up, mag);
        // Converting to Vector2 drops z, so a scale of (1,1,1) multiplies particle size by about
        // 1.414.
        Vector2 scale = transform.localScale;
        float sizemult = markers[2].gameObject.GetComponent<ParticleSystem>().main.startSizeMultiplier * scale.magnitude;
        ParticleSystem.MainModule main = markers[2].gameObject.GetComponent<ParticleSystem>().main;
        main.startSizeMultiplier = sizemult;
    }
    
    public void DecalUpdate () {
        int divisions = stages.Length-1;
        // Maps value 0–3 onto the stage sprites. With 4 stages, value 1.5 shows stage 1 fading
        // into stage 2 at half alpha; at 3, the last stage shows fully.
        float current = pattern.value * (divisions/3f);
        int decal = (int)current;
        float decalLerp = 0;
        sprites[0].sprite = stages[decal];
        if (decal < divisions) {
            sprites[1].sprite = stages[decal+1];
            decalLerp = Mathf.Repeat(current, 1);
        }
        alphaColour = colour;
        alphaColour.a *= decalLerp;
        sprites[1].color = alphaColour;
        alphaColour = colour;
        alphaColour.a *= 1-decalLerp;
        sprites[0].color = alphaColour;
        // Linked spots take this spot's stages and value, so they show the same decal.
        foreach (WGraffitiSpot spot in linkedTo) {
            spot.stages = stages;
            spot.pattern.value = pattern.value;
            spot.DecalUpdate();
        }
    }
    
    public void Marker (bool marker) {
        markers[1].gameObject.SetActive(marker);
        markers[2].gameObject.SetActive(marker);
    }
    
    public void Done () {
        done = true;
        Marker(false);
    }
    
    /// <summary>
    /// Resets progress to blank and restores the markers and decal.
    /// </summary>
    public void Undo() {
        done = false;
        Marker(true);
        pattern.value = 0;
        DecalUpdate();
    }
}

/// <summary>
/// Container for the in-game data representing the graffiti progress for a single spot.
/// </summary>
[System.Serializable]
public class GraffitiSpotBar {
    public enum GraffitiState {blank=0, tag, throwup, piece, unfinished}
    [Range(0,3)]
    public float value;
    public bool random;
    [Range(1,8)]
    public int randomDensity = 3;
    public GraffitiSpotSegment[] segments;
    public GraffitiState state;

    /// <summary>
    /// Only random spots regenerate presses here. Each segment is walked from stage 0 to 1: a
    /// successful roll opens a press, the next one closes it, and a press still open at the end is
    /// not added.
    /// </summary>
    public void Init () {
        if (random) {
            foreach (GraffitiSpotSegment segment in segments) {
                bool repress = false;
                segment.pattern.presses = new List<GraffitiRhythmPress>();
                float start = 0;
                float end = 0;
                bool open = false;
                float stage = 0; 
                while (stage < 1) {
                    //sprays & holds
                    if (Random.Range(4+stage*4, 8) > (8-randomDensity) - 1) {
                        if (stage >= 1 | open) {
                            end = Mathf.Clamp(stage, 0, 0.99f);
                            segment.pattern.presses.Add(new GraffitiRhythmPress(start, end, repress));
                            open = false;
                        }
                        else {
                            start = stage;
                            open = true;
                        }
                    }
                    // Steps are 0.15–0.3 while a press is open and 0.3–0.75 while closed, divided
                    // by time, so longer segments get more presses.
                    stage += Random.Range(WGame.BoolFork(open, 0.15f,0.3f), WGame.BoolFork(open, 0.3f, 0.75f))/segment.time;
                }
            }
        }
    }
}

[System.Serializable]
public class GraffitiSpotSegment {
    public GraffitiSpotPattern pattern;
    public float time = 1;
}

[System.Serializable]
public class GraffitiSpotPattern {
    public List<GraffitiRhythmPress> presses;
}
