/// <summary>
/// Takes input from rider and uses it to fill the GraffitiRhythmBar variable of a sprayed surface.
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manages input, animation, and sound for the graffiti minigame.
/// </summary>
public class WGraffiti : MonoBehaviour {
    public WGame game;
    public WRider rider;
    public GraffitiBarAnim anim;
    public GraffitiBarAudio sound;
    public GraffitiRhythmBar bar;
    public GraffitiInput input;
    public List<WGraffitiSpot> spotsDone;
    public bool inZone = false;
    /// <summary>
    /// Set by a correct press and cleared by LevelDone, so LeaveSpot can tell that a spot was
    /// started but its current level was left unfinished.
    /// </summary>
    bool unfinished = false;
    /// <summary>
    /// Reset to failTime on every step where input matches the zone, and counted down on
    /// mismatches; deceleration starts only once it is at or below zero.
    /// </summary>
    float failTimer = 0f;
    /// <summary>
    /// Narrows the early-press window, because SegUpdate scales perfectThreshold by 1 -
    /// perfectTimer; mismatches are also ignored while it is above zero.
    /// </summary>
    float perfectTimer = 0f;
    [HideInInspector]public bool wasPressed;
    [HideInInspector]public bool canPress;
    [HideInInspector]public bool isDown;
    public bool onscreen;
    public bool running;
    public WSprayable sprayTarget;
    public float baseSpeed = 1f;
    public float failTime = 0.2f;
    public float zoneFailTime = 0.15f;
    public float perfectThreshold = 0.1f;
    public float perfectBonus = 0.05f;
    public float failFriction = 0.15f;
    public float levelPause = 0.8f;
    /// <summary>
    /// accelLerp is the speed multiplier applied to the bar each step, and it snaps back to
    /// accelFactor after any step that did not decelerate.
    /// </summary>
    float accelFactor = 1f;
    float accelLerp = 1f;
	
    /// <summary>
    /// Must run before Toggle, because anim.Init resolves the animator layer indices that Can uses.
    /// If the tagged object has no WGame, this object disables itself instead of building the bar.
    /// </summary>
    public void Init () {
        game = GameObject.FindWithTag("GameController").GetComponent<WGame>();
        if (game == null) {
            Debug.Log("No supercontroller in scene to get input from. Disabling.");
            gameObject.SetActive(false);
        }
        else {
            MakeBar();
            anim.Init();
        }
    }
	
    void MakeBar () {
        spotsDone = new List<WGraffitiSpot>();
        bar.Init();
    }
    
    void FixedUpdate () {
        if (running) {
			// The bar's value runs from 0 to 3, so at 3 every segment is complete and the minigame
			// stops advancing.
			if(bar.value < 3)
			{
				SegUpdate();
			}
		}
        else {
            if (sprayTarget != null) {
                // Aim runs whenever the minigame is not running but a spray target is set, which
                // drives the rider's free spraying pose each step.
                Aim();
            }
            else {
                sound.Stop(sound.can);
            }
        }
        // Runs every step, even when paused, so the cursor keeps tracking bar.value and the
        // current segment.
        bar.Update();
    }
    
    /// <summary>
    /// Reads the position within the current segment and sets inZone and canPress from its presses.
    /// It then slows the bar on mismatched input, and finally advances bar.value by a time-scaled
    /// delta.
    /// </summary>
    void SegUpdate () {
        if (running) {
            GraffitiRhythmSegment curSegment = bar.segments[bar.current];
            bool accel = true;
            float seg = bar.segValue;
            inZone = false;
            canPress = false;
			// The ends are sorted so that the last entry is the largest press end. If a segment
			// has no presses, the loop below never runs, LevelDone is not called, and the bar
			// simply moves into the next segment as value grows.
			List<float> ends = new List<float>();
			foreach(GraffitiRhythmPress press in curSegment.pattern.presses)
			{
				ends.Add(press.end);
				ends.Sort((x,y) => x.CompareTo(y));
			}
            foreach (GraffitiRhythmPress press in curSegment.pattern.presses) {
                // Example: with perfectThreshold 0.1 and perfectTimer 0, a press from 0.4 to 0.6
                // sets canPress for seg in (0.3, 0.6) and inZone only for seg in (0.4, 0.6).
                float threshold = perfectThreshold * (1-perfectTimer);
				// Once the cursor passes the last press end, the level ends and the rest of this
				// step is skipped.
				if(seg > ends[ends.Count-1])
				{
					LevelDone(rider.state.currentSpot);
					return;
				}
                if (seg > press.start-threshold && seg < press.end) {
                    canPress = true;
                    if (seg > press.start) {
                        inZone = true;
                    }
                }
            }
            perfectTimer = WGame.Countdown(perfectTimer, perfectThreshold);
            float pressAmount = 0;
            // A mismatch means either holding outside a zone or not holding inside one; both cases
            // stop the spray sound.
            if (inZone != isDown) {
                if (perfectTimer <= 0) {
                    if (failTimer <= 0) {
                        // The bar slows only after failTimer has already run out, which gives a
                        // short grace period after each matched step.
                        accel = false;
                    }
                    if (inZone) {
                        failTimer = WGame.Countdown(failTimer, zoneFailTime);
                    }
                    else {
                        failTimer = WGame.Countdown(failTimer, failTime);
                    }
                }
                sound.Spray(false);
            }
            else {
                // Holding inside a zone is the only case that adds progress, shows particles and
                // pushes the value to the spot's decal.
                if (inZone) {
                    unfinished = true;
                    pressAmount = 1;
                    Effect(anim.pressEffect);
                    sound.Spray(true);
                    bar.UpdateSpot();
                }
                else {
                    sound.Spray(false);
                }
                failTimer = failTime;
            }
            anim.Press(pressAmount);
            // Example: fixedDeltaTime 0.02, segment time 2 and baseSpeed 1 give 0.01 per step, so
            // a full segment takes 100 steps, or 2 seconds, at full speed.
            float delta = Time.fixedDeltaTime/curSegment.time * baseSpeed;
            if (accel) {
                accelLerp = accelFactor;
            }
            else {
                if (accelLerp < 0.25f) {
                    accelFactor = 1;
                }
                // Each decelerating step keeps 85% of the speed: 1, then 0.85, then about 0.72.
                accelLerp = Mathf.Lerp(accelLerp, 0, 0.15f);
            }
            // Bar shake rises as speed falls, reaching 1 when the bar has almost stopped.
            anim.bar.SetFloat("Bar/Shake", 1 - accelLerp);
            delta *= accelLerp;
            bar.value += delta;
        }
    }
    
    void Effect (ParticleSystem effect, int number = 1) {
        // Emits one burst equal to the emission rate's constant maximum, multiplied by number.
        effect.Emit((int)(effect.emission.rateOverTime.constantMax * number));
    }
    
    public void Run () {
        running = true;
    }
    
    public void Stop () {
        running = false;
    }
    
    void BarDone () {
        sound.BarDone();
    }
    
    /// <summary>
    /// Snaps the bar to the next whole segment, copies the value to the spot, and plays the level
    /// sound, plus the bar sound at 3. It then pauses the minigame and reports the tag to the
    /// rider's system.
    /// </summary>
    void LevelDone (WGraffitiSpot spot) {
        unfinished = false;
        // Example: finishing while current is 1 sets value to 2 and skips the rest of that
        // segment.
        bar.value = bar.current + 1;
        bar.currentSpot.pattern.value = bar.value;
        bar.UpdateSpot();
        sound.LevelDone();
        if (bar.value >= 3) {
            BarDone();
        }
        // bar.currentSpot.done is read after UpdateSpot, so it already reflects a spot that has
        // just reached 3.
        StartCoroutine(LevelDone(levelPause, bar.currentSpot.done));
        rider.system.Tag(spot);
    }
    
    /// <summary>
    /// Keeps running false for the given seconds, counted in fixed steps; with 0.8 s and steps of
    /// 0.02 s that is 40 steps.
    /// </summary>
    IEnumerator LevelDone (float seconds, bool done) {
        running = false;
        string trigger = "Bar/"+WGame.BoolFork(done, "Level", "Done");
        anim.bar.SetTrigger(trigger);
        float t = 0;
        while (t < seconds) {
            // If the bar is toggled offscreen during the pause, the coroutine exits without
            // setting running back to true.
            if (!onscreen) {
                yield break;
            }
            yield return new WaitForFixedUpdate();
            t += Time.fixedDeltaTime;
        }
        running = true;
    }
    
    /// <summary>
    /// Flips the bar between on and off screen, fires the matching animator trigger, and shows or
    /// hides the can.
    /// </summary>
    public void Toggle () {
        accelFactor = 1;
        onscreen = !onscreen;
        string trigger = "Bar/"+WGame.BoolFork(onscreen, "Out", "In");
        anim.bar.SetTrigger(trigger);
        anim.Can(onscreen);
    }
    
    /// <summary>
    /// Switching on records the caller as the one who tagged the target; switching off clears the
    /// target, which anim.Spray then ignores.
    /// </summary>
    public void Spray (bool on, WSprayable target, WRider caller) {
        if (on) {
            sprayTarget = target;
            sprayTarget.taggedBy = caller;
        }
        else {
            sprayTarget = null;
        }
        anim.Spray(on, target);
        // Passes false for doShake, so stopping here does not start the shake loop.
        sound.Spray(on, false);
    }
    
    public void Aim () {
        anim.Aim(sprayTarget.transform);
        anim.Press(1);
        sprayTarget.Spray();
    }
    
    /// <summary>
    /// Marks the spot unfinished only if a correct press happened since the last level ended, then
    /// destroys the bar's press visuals and resets value to 0.
    /// </summary>
    public void LeaveSpot () {
        if (unfinished) {
            bar.currentSpot.pattern.state = GraffitiSpotBar.GraffitiState.unfinished;
        }
        bar.ClearSpot();
    }
}

/// <summary>
/// Manages inputs for the various actions during the graffiti minigame, such as toggling and placing tags.
/// </summary>
[System.Serializable]
public class GraffitiInput {    
    public WMultiInput toggle;
    public WMultiInput tag;
    public WAxis x_toggle;
    public WAxis x_tag;

    /// <summary>
    /// Binds the first game axis to toggling and the second to tagging, each wrapped in a
    /// multi-input that has only that axis.
    /// </summary>
    public void Init (WGame game) {
        x_toggle = game.input.axes[0];
        x_tag = game.input.axes[1];
        WAxis[] toggleAxes = {x_toggle};
        WAxis[] tagAxes = {x_tag};
        //inputs are defined
        toggle = new WMultiInput(null, toggleAxes, null, null, null);
        tag = new WMultiInput(null, tagAxes, null, null, null);
    }
}
#region rhythm bar
/// <summary>
/// Vertical bar on the HUD during graffiti that you must press and hold to fill.
/// </summary>
[System.Serializable]
public class GraffitiRhythmBar {
    public RectTransform cursor;
    public RectTransform[] pressTemplates;
    /// <summary>
    /// value spans all segments: current is the segment index and segValue is the fraction within
    /// it, kept in sync by SegUpdate.
    /// </summary>
    [Range(0,3)]
    public float value;
    public bool random;
    [Range(0,8)]
    public int randomDensity = 3;
    public GraffitiRhythmSegment[] segments;
    public int current;
    public float segValue;
    public WGraffitiSpot currentSpot;
    
    /// <summary>
    /// Pushes the bar value into the current spot, marks the spot done at 3, and refreshes its
    /// decal.
    /// </summary>
    public void UpdateSpot () {
        if (currentSpot != null) {
            currentSpot.pattern.value = value;
            if (currentSpot.pattern.value >= 3) {
                currentSpot.Done();
            }
            currentSpot.DecalUpdate();
        }
    }
	
    public void Init () {
        for (int i = 0; i < segments.Length; i++) {
            GraffitiRhythmSegment segment = segments[i];
            // length is measured in anchored UI units, which press visuals and the cursor use to
            // turn fractions into offsets.
            segment.length = Vector3.Distance(segment.start.anchoredPosition, segment.end.anchoredPosition);
            if (random) {
                // Integer Random.Range excludes its maximum. With randomDensity 3 and time 2,
                // number is 2 or 4, and the loop below creates 1 or 3 presses.
                int number = Random.Range(1,randomDensity) * (int)segment.time;
                bool repress = false;
                segment.pattern.presses = new List<GraffitiRhythmPress>();
                for (int j = 1; j < number; j++) {
                    float[] rnd = {	Random.Range(0.1f,0.9f),
						 Random.Range(0.1f,0.9f)	};
                    segment.pattern.presses.Add(new GraffitiRhythmPress(Mathf.Min(rnd), Mathf.Max(rnd), repress));
                }
            }
            else {
                //ordered
                foreach (GraffitiRhythmPress press in segment.pattern.presses) {
                    // Authored presses are swapped where needed, so start is never greater than
                    // end.
                    float[] pts = {press.start, press.end};
                    press.start = Mathf.Min(pts);
                    press.end = Mathf.Max(pts);
                }
            }
            segment.pattern.Make(pressTemplates, segment);
        }
        // The templates are hidden only after every segment has cloned from them; Make activates
        // each clone itself.
        foreach(RectTransform rt in pressTemplates) {
            rt.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Without this guard, value 3 would push current one past the last segment in SegUpdate.
    /// </summary>
    public void Update () {
        if (value < 3) {
            SegUpdate();
        }
    }
    
    public void SegUpdate () {
        segValue = value - current;
        GraffitiRhythmSegment segment = segments[current];
        // Moves current forward or backward until segValue lies in [0, 1), reparenting the cursor
        // at each step. Example: value 1.3 with current 0 gives current 1 and segValue 0.3.
        if (segValue >= 1) {
            while (segValue >= 1) {
                segValue--;
                current++;
                Reparent();
            }
        }
        else if (segValue < 0) {
            while (segValue < 0) {
                segValue++;
                current--;
                Reparent();
            }
        }
        segment = segments[current];
        // The cursor rises from the segment's start anchor by segValue times the segment length.
        cursor.anchoredPosition = segment.start.anchoredPosition + Vector2.up*(segValue*segment.length);
    }
    
    public void ForceIncrement () {
        current++;
        Reparent();
    }
	
    void Reparent () {
        cursor.SetParent(segments[current].start.parent);
    }
    
    /// <summary>
    /// Loads a spot's times and press lists into the first segments of the bar. The bar therefore
    /// needs at least as many segments as the spot.
    /// </summary>
    public void GetSpot (WGraffitiSpot spot) {
        ClearSpot();
        currentSpot = spot;
        for (int i = 0; i < spot.pattern.segments.Length; i++) {
            GraffitiRhythmSegment barSegment = segments[i];
            GraffitiSpotSegment spotSegment = spot.pattern.segments[i];
            barSegment.time = spotSegment.time;
            // Copying the list keeps ClearSpot from emptying the spot's own list. The press
            // objects are still shared, so Make also sets their visual.
            barSegment.pattern.presses = new List<GraffitiRhythmPress>(spotSegment.pattern.presses);
            barSegment.pattern.Make(pressTemplates, barSegment);
            value = spot.pattern.value;
        }
    }
    
    public void ClearSpot () {
        value = 0;
        foreach (GraffitiRhythmSegment segment in segments) {
            foreach (GraffitiRhythmPress press in segment.pattern.presses) {
                // Every press must have a visual from Make before this runs, because each one is
                // destroyed by reference.
                GameObject.Destroy(press.visual.gameObject);
            }
            segment.pattern.presses.Clear();
        }
        currentSpot = null;
    }
}

[System.Serializable]
public class GraffitiRhythmSegment {
    public GraffitiRhythmPattern pattern;
    /// <summary>
    /// Derived in GraffitiRhythmBar.Init from the distance between start and end.
    /// </summary>
    [HideInInspector]public float length;
    /// <summary>
    /// Divides the fill speed in SegUpdate, so doubling time doubles how long the segment takes.
    /// </summary>
    public float time = 1;
    public RectTransform start;
    public RectTransform end;
    public List<GBarPressValue> pressValues;
}

[System.Serializable]
public class GraffitiRhythmPattern {
    public List<GraffitiRhythmPress> presses;
    
    public void Make (RectTransform[] templates, GraffitiRhythmSegment segment) {
        foreach (GraffitiRhythmPress press in presses) {
            press.Make(segment, templates);
        }
    }
    
    int ByValue (GBarPressValue v1, GBarPressValue v2) {
        return v1.value.CompareTo(v2.value);
    }
}

[System.Serializable]
public class GraffitiRhythmPress {
    [HideInInspector]public RectTransform visual;
    /// <summary>
    /// start and end are fractions of the segment, 0 at its start anchor and 1 at full length.
    /// </summary>
    [Range(0,1)]
    public float start;
    [Range(0,1)]
    public float end;
    public bool repress;
    public bool nailed;
    
    public GraffitiRhythmPress (float s, float e, bool rp = false) {
        start = s;
        end = e;
        repress = rp;
    }
    
    public void Make (GraffitiRhythmSegment segment, RectTransform[] templates) {
        float s = start;
        float e = end;
        // An end of zero or less is drawn as a short press 0.1 long instead of an empty one.
        if (end <= 0) {
            e = s + 0.1f;
        }
        // templates must hold at least two entries: index 1 for repress presses and index 0 for
        // the rest.
        if (repress) {
            visual = GameObject.Instantiate(templates[1]);
        }
        else {
            visual = GameObject.Instantiate(templates[0]);
        }
        visual.gameObject.SetActive(true);
        visual.SetParent(segment.start);
        visual.localEulerAngles = Vector3.zero;
        visual.localScale = Vector3.one;
        visual.anchoredPosition3D = Vector3.zero;
        visual.anchoredPosition = Vector2.up*(s*segment.length);
        // A bottom pivot makes the visual grow upward from start. Example: start 0.2, end 0.5 and
        // length 300 give y 60 and height 90.
        visual.pivot = new Vector2(0.5f,0);
        visual.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (e-s)*segment.length);
    }
    
    /// <summary>
    /// start is drawn from [minStart, maxEnd - 0.1), and end lies at least 0.05 after it.
    /// </summary>
    public void Randomise (float minStart = 0, float maxEnd = 1) {
        start = Random.Range(minStart,maxEnd-0.1f);
        end = Random.Range(start+0.05f, maxEnd);
    }
}

/// <summary>
/// Container for a float value that can be sorted.
/// </summary>
[System.Serializable]
public class GBarPressValue {
    public float value;
    
    public GBarPressValue (float v) {
        value = v;
    }
    
    /// <summary>
    /// Compares only the wrapped floats; C# requires &gt; and &lt; to be declared as a pair.
    /// </summary>
    public static bool operator > (GBarPressValue a, GBarPressValue b) {
        return a.value > b.value;
    }
    
    public static bool operator < (GBarPressValue a, GBarPressValue b) {
        return a.value < b.value;
    }
}
#endregion

#region anim+sound
/// <summary>
/// Sets values in the animation window corresponding to different graffiti behaviours.
/// </summary>
[System.Serializable]
public class GraffitiBarAnim {
    public Animator bar;
    public Animator rider;
    public Animator can;
    int canLayer;
    int sprayLayer;
    public ParticleSystem pressEffect;
    public ParticleSystem perfectEffect;
    public ParticleSystem canPress;
    public Transform sprayTarget;
    public Transform spine;
    [Range(0.1f,20f)]
    public float armLength = 0.1f;
	
    /// <summary>
    /// Layer indices are looked up once here; Can and BlendUpdate depend on them.
    /// </summary>
    public void Init () {
        canLayer = rider.GetLayerIndex("Can");
        sprayLayer = rider.GetLayerIndex("Spray");
    }
    
    public void BlendUpdate () {
        EaseOutLerp(rider, sprayLayer, WGame.BoolFork(sprayTarget != null, 0, 1), 0.2f);
    }
    
    /// <summary>
    /// Moves the layer weight a fixed fraction toward target per call. With speed 0.4 starting from
    /// 0 toward 1, it goes 0.4, then 0.64, then 0.78.
    /// </summary>
    public void EaseOutLerp (Animator model, int layer, float target, float speed = 0.4f) {
        float lerp = model.GetLayerWeight(layer);
        lerp = Mathf.Lerp(lerp, target, speed);
        model.SetLayerWeight(layer, lerp);
    }
    
    public void Can (bool set) {
        float weight = WGame.BoolFork(set, 0f, 1f);
        rider.SetLayerWeight(canLayer, weight);
        can.gameObject.SetActive(set);
    }
    
    /// <summary>
    /// Sets the rider's press float and the can together, and keeps the target transform only while
    /// spraying.
    /// </summary>
    public void Spray (bool set, WSprayable target) {
        float weight = WGame.BoolFork(set, 0f, 1f);
        rider.SetFloat("Graffiti/Press", weight);
        Can(set);
        if (set) {
            sprayTarget = target.transform;
        }
        else {
            sprayTarget = null;
        }
    }
    
    public void Aim (Transform target) {
        // The target offset is expressed in spine space and divided by armLength. With armLength
        // 2, a target 1 unit ahead gives Spray/Z 0.5, damped over time.
        Vector3 aim = spine.InverseTransformVector(target.position-spine.position);
        rider.SetFloat("Spray/X", aim.x/armLength, 0.1f, 0.1f);
        rider.SetFloat("Spray/Y", aim.y/armLength, 0.1f, 0.1f);
        rider.SetFloat("Spray/Z", aim.z/armLength, 0.1f, 0.1f);
    }
	
    public void Press (float press) {
        // The can animator is updated only while its object is active, which Can controls.
        if (can.gameObject.activeSelf) {
            can.SetFloat("Press", press);
        }
        bar.SetFloat("Bar/Press", press, 0.1f, 0.1f);
        canPress.Emit((int)(canPress.emission.rateOverTime.constantMax *press));
    }
}

[System.Serializable]
public class GraffitiBarAudio {
    public AudioSource bar;
    public AudioSource can;
    public WLoopable spray;
    public WLoopable shake;
    bool spraying = false;
    public WSoundEffect levelDone;
    public WSoundEffect barDone;

    /// <summary>
    /// Entering the spraying state stops the can source first, so Loop can swap the shake loop for
    /// the spray loop. Loop never restarts a sound that is already playing.
    /// </summary>
    public void Spray (bool set, bool doShake = true) {
        if (set) {
            if (!spraying) {
                Stop(can);
                spraying = true;
            }
            Loop(spray, can);
        }
        else {
            if (spraying) {
                Stop(can);
                spraying = false;
            }
            if (doShake) {
                Loop(shake, can);
            }
        }
    }
    
    public void LevelDone () {
        WAudio.PlaySound(levelDone, bar);
    }
    
    public void BarDone () {
        WAudio.PlaySound(barDone, bar);
    }
    
    /// <summary>
    /// Starts only on an active, silent source: it plays the intro, then loops a randomly chosen
    /// clip at the loop's volume and pitch.
    /// </summary>
    public void Loop (WLoopable sound, AudioSource source = null) {
        if (sound != null && sound.loop.clips.Length > 0) {
            if (source == null) {
                source = bar;
            }
            if (source.isActiveAndEnabled && !source.isPlaying) {
                WAudio.PlaySound(sound.intro, source);
                source.clip = sound.loop.clips[Random.Range(0,sound.loop.clips.Length)];
                source.volume = sound.loop.volume;
                source.pitch = sound.loop.pitch;
                source.loop = true;
                source.Play();
            }
        }
    }
    
    /// <summary>
    /// Volume is scaled by Time.timeScale, so a timeScale of 0 silences the source.
    /// </summary>
    public void Update (AudioSource source, float volume, float pitch = 1f) {
        source.volume = volume * Time.timeScale;
        source.pitch = pitch;
    }
    
    /// <summary>
    /// With no argument, the bar's source is stopped.
    /// </summary>
    public void Stop (AudioSource source = null) {
        if (source == null) {
            source = bar;
        }
        if (source.isPlaying) {
            source.Stop();
        }
    }
}
#endregion
