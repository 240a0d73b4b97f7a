/*
 * Drives a rider's animator layers, face emotes, material tinting, wheel texture scrolling and
 * particle and light effects from calls made by the rider each frame. Init must run first: it
 * caches the wheel material, the animator layer indices, the grind light ranges and the base
 * material colours, and it moves the trail camera to the world origin. Update eases the face and
 * eye layers toward the state that Emote sets. The grind calls arm the per-side spark timers held
 * in RiderEffects, and Spark emits and counts those timers down.
 */
using UnityEngine;

[System.Serializable]
public class RiderAnimController
{
    public float jumpLandTime = 1;
    public float jumpLandTransitionSpeed = 1;
    public float airTransitionTime = 1;
    public float actionTransitionTime = 0.4f;
    public Transform parent;
    public CapsuleCollider hitbox;
    public Animator model;
    public Animator sprayCan;
    public ParticleSystem canPress;
    public Transform spine;
    public GameObject orbitTarget;
    public SkinnedMeshRenderer mesh;
    public int wheelMatNum;
    public float wheelRadius = 1;
    /// <summary>
    /// The x value is the wheel spin at which blur starts, and the y value is the spin at which
    /// blur is full.
    /// </summary>
    public Vector2 wheelBlurThreshold;
    public UVEyes uveyes;

    public Color baseShade = Color.white;
    /// <summary>
    /// These are the current tints written to each material, with one entry per material on the
    /// mesh.
    /// </summary>
    private Color[] shades;
    /// <summary>
    /// These are each material's original _RampAlbedo colour, captured in Init so that tints
    /// multiply from it rather than compounding.
    /// </summary>
    private Color[] baseShades;
    public RiderEffects effects;

    public bool debugLayers = false;

    public int stride = 1;

    // RUNTIME
    [HideInInspector]
    public int footing; // -1 Left, 0 None, 1 Right
    public Transform[] grabPoints;

    private float emote = 0;
    private float eyes = 0;

    [HideInInspector]
    public float idle = 0;
    [HideInInspector]
    public float air = 0;
    [HideInInspector]
    public Material wheelMat;
    [HideInInspector]
    public float wheelspin = 0;
    [HideInInspector]
    public int actionLayer;
    private int fLayer;
    private int eLayer;

    /// <summary>
    /// These hold the full ranges of the grind lights as set in the inspector, used by Spark as the
    /// maximum light range.
    /// </summary>
    private float grindRangeL;
    private float grindRangeR;

    public void Init(string name)
    {
        if (mesh != null)
        {
            // Reading Renderer.materials gives the renderer its own material instances, so
            // scrolling this one does not change other objects that share the asset.
            wheelMat = mesh.materials[wheelMatNum];
        }
        else
        {
            Debug.Log(name + "'s wheel anim couldn't find a model.");
        }
        actionLayer = model.GetLayerIndex("Action");
        fLayer = model.GetLayerIndex("FaceAction");
        eLayer = model.GetLayerIndex("Eyes");
        foreach(RiderTrail trail in effects.trails)
        {
            trail.Init(effects.trailCam, effects.trailReferenceCam);
        }
        effects.grindLightL.enabled = true;
        effects.grindLightR.enabled = true;
        grindRangeL = effects.grindLightL.range;
        grindRangeR = effects.grindLightR.range;
        // The trail camera is detached and placed at the origin with zero rotation, so
        // screen-space trails parented to it can treat its local space as world space.
        effects.trailCam.transform.parent = null;
        effects.trailCam.transform.position = Vector3.zero;
        effects.trailCam.transform.localEulerAngles = Vector3.zero;

        // The lower bound keeps WheelUpdate's division by the radius finite.
        wheelRadius = Mathf.Clamp(wheelRadius, 0.01f, float.PositiveInfinity);

        // grab base shades; without a mesh there are none, so Shade has nothing to tint.
        int materials = mesh != null ? mesh.materials.Length : 0;
        shades = new Color[materials];
        baseShades = new Color[materials];
        for(int i = 0; i < shades.Length; i++)
        {
            shades[i] = Color.white;
            baseShades[i] = mesh.materials[i].GetColor("_RampAlbedo");
        }
        // Applies the inspector tint once so materials start tinted by baseShade (Shade multiplies
        // by baseShade itself, so white is passed).
        Shade(Color.white);
    }

    public void Update()
    {
        // Face Animation
        float emoteRef = Mathf.Abs(emote);
        // The face layer weight eases toward the emote timer's magnitude, so it is full while an
        // emote is active and fades as the timer runs out.
        EaseOutLerp(fLayer, emoteRef, 0.4f);
        // Setting eyes to 1 drives the eye layer weight toward 0, and setting it to 0 drives the
        // weight back toward 1.
        EaseOutLerp(eLayer, 1 - eyes, 0.4f);
        emote = WGame.Countdown(emote, 1);
        if (eyes > 0)
        {
            // Once an override is active, eyes follows the emote timer, so the eye layer comes
            // back as the emote ends.
            eyes = Mathf.Clamp01(emoteRef);
        }
    }

    public void Shade(Color shade, bool absolute = false)
    {
        for(int i = 0; i < shades.Length; i++)
        {
            if (absolute)
            {
                shades[i] = shade;
            }
            else
            {
                // A relative tint multiplies the shade, the material's base colour and the
                // inspector baseShade; for example, white times red (1,0,0) times (1,0.5,0.5)
                // gives (1,0,0).
                shades[i] = shade * baseShades[i] * baseShade;
            }
            // Alpha always comes from baseShade, even in absolute mode.
            shades[i].a = baseShade.a;
            mesh.materials[i].SetColor("_RampAlbedo", shades[i]);
        }
    }

    public void Emote(string param, float time = 0, bool overrideEyes = false)
    {
        if (overrideEyes)
        {
            eyes = 1;
        }
        else
        {
            eyes = 0;
        }
        // The 1 keeps the face layer target at full weight for the length of the emote, and time
        // extends how long it stays there.
        emote = 1 + time;
        model.SetTrigger("Face/Triggers/Emote/" + param);
    }

    public void EmoteCancel(bool killNow = false)
    {
        emote = 0;
        if (killNow)
        {
            // Without killNow the face layer fades out over several Update calls; with it, the
            // layer drops to zero at once.
            model.SetLayerWeight(fLayer, 0);
        }
    }

    public void WheelUpdate(bool roll, float speed, float dot)
    {
        // Wheel Handling
        if (wheelMat != null)
        {
            if (roll)
            {
                // Spin is only recomputed while rolling, so off the ground the wheel keeps turning
                // at its last rate.
                wheelspin = speed / wheelRadius * dot;
            }
            wheelMat.mainTextureOffset += Vector2.up * wheelspin * Time.fixedDeltaTime;
            float yOffset = wheelMat.mainTextureOffset.y;
            if (yOffset > 1)
            {
                for (; yOffset > 1; yOffset--) { }
            }
            else if (yOffset < 0)
            {
                for (; yOffset < 0; yOffset++) { }
            }
            // This keeps the scroll offset in the range [0,1) so it never grows without bound.
            wheelMat.mainTextureOffset = Vector2.up * Mathf.Repeat(yOffset, 1);
            // Spin is mapped linearly between the thresholds; with x=10 and y=30, a spin of 20
            // gives a blur of 0.5, and Clamp01 limits the result.
            float wheelAlpha = (wheelspin - wheelBlurThreshold.x) / (wheelBlurThreshold.y - wheelBlurThreshold.x);
            wheelMat.SetFloat("_Blur", Mathf.Clamp01(wheelAlpha));
        }
    }

    public void EaseOutLerp(int layer, float target, float speed = 0.4f)
    {
        // When debugLayers is set, layer weights are left alone so they can be adjusted by hand;
        // the float-parameter overload below is not affected by it.
        if (!debugLayers)
        {
            float weight = model.GetLayerWeight(layer);
            // Each call covers a fixed 40% of the remaining gap, so a weight going from 0 to 1
            // reads 0.4, 0.64 and then 0.784.
            weight = Mathf.Lerp(weight, target, speed);
            model.SetLayerWeight(layer, weight);
        }
    }

    public void EaseOutLerp(string param, float target, float speed = 0.4f)
    {
        float value = model.GetFloat(param);
        value = Mathf.Lerp(value, target, speed);
        model.SetFloat(param, value);
    }

    public void EaseOutLerpOverSeconds(string param, float target, float seconds)
    {
        float value = model.GetFloat(param);
        // Each call moves a fraction fixedDeltaTime/seconds of the gap; with a step of 0.02 and
        // seconds of 0.2, that is 10% per call.
        value = Mathf.Lerp(value, target, Time.fixedDeltaTime / seconds);
        model.SetFloat(param, value);
    }

    public void Dashable(float speed, int side)
    {
        // A side of -1 uses the left grind emitter, and any other value uses the right one.
        if (side == -1)
        {
            effects.dashable.transform.position = effects.grindL.transform.position;
        }
        else
        {
            effects.dashable.transform.position = effects.grindR.transform.position;
        }
        effects.dashable.Emit((int)speed);
    }

    public void Dust(Vector3 pos, float speed, Vector3 dir)
    {
        // A zero direction keeps the emitter's previous facing, because a zero vector cannot be
        // used as a forward direction.
        if (dir != Vector3.zero)
        {
            effects.dust.transform.forward = dir;
        }
        effects.dust.transform.position = pos;
        effects.dust.Emit((int)(speed * effects.dust.emission.rateOverTime.constantMax));
    }

    public void Dust(float speed, Vector3 dir)
    {
        Dust(effects.grindL.transform.position, speed, dir);
        Dust(effects.grindR.transform.position, speed, dir);
    }

    public void SpeedLines(float speed, float fullSpeed, float startSpeed = 0)
    {

        // Speed is normalised so startSpeed maps to 0 and fullSpeed maps to 1; the result is not
        // clamped.
        speed = (speed - startSpeed) / (fullSpeed - startSpeed);
        effects.speedLines.Emit((int)(speed * effects.speedLines.emission.rateOverTime.constantMax));
    }

    public void Grind(bool g)
    {
        // Clearing footing means the next grind sparks on both sides.
        if (!g)
            footing = 0;
    }

    public void Grind(float speed, Vector3 dir, float cap)
    {
        // A footing of -1 arms only the left side, 1 arms only the right side, and 0 arms both.
        if (footing <= 0)
        {
            effects.sparkTimerL = 1;
        }
        if (footing >= 0)
        {
            effects.sparkTimerR = 1;
        }
        Spark(speed, dir, cap, true);
    }

    public void Spark(float speed, Vector3 dir, float cap, int side, bool grind = false)
    {
        float sparkTimer = effects.sparkTimerR;
        if (side == -1)
        {
            sparkTimer = effects.sparkTimerL;
        }
        // A side whose timer has run out emits nothing, and its light range is left as it was.
        if (sparkTimer > 0)
        {
            ParticleSystem spark;
            Light light;
            float range;
            if (side == -1)
            {
                spark = effects.grindL;
                light = effects.grindLightL;
                range = grindRangeL;
                effects.sparkTimerL = WGame.Countdown(effects.sparkTimerL, 0.5f);
            }
            else
            {
                spark = effects.grindR;
                light = effects.grindLightR;
                range = grindRangeR;
                effects.sparkTimerR = WGame.Countdown(effects.sparkTimerR, 0.5f);
            }
            // For example, speed 5 with cap 10 gives 0.5; with an emission rate of 20 and a timer
            // of 1, the result is 10.
            speed = Mathf.Clamp01(speed / cap) * spark.emission.rateOverTime.constantMax * sparkTimer;
            spark.transform.forward = dir;
            if (!grind)
            {
                // Sparks from outside a grind light only a quarter of the stored range.
                range *= 0.25f;
            }
            // The light grows with the spark strength but never goes past the stored range.
            light.range = Mathf.Clamp(speed * range, 0, range);
            speed /= 2.75f;
            // Scaling by deltaTime*60 makes the count per frame match the intended amount per
            // frame at 60 fps.
            spark.Emit((int)(speed * effects.grindL.emission.rateOverTime.constantMax *
                Time.deltaTime * 60));
            ParticleSystem.MainModule main = spark.main;
            // A negative start speed sends the particles backward along dir.
            main.startSpeedMultiplier = -speed;
        }
    }

    public void Spark(float speed, Vector3 dir, float cap, bool grind = false)
    {
        Spark(speed, dir, cap, -1, grind);
        Spark(speed, dir, cap, 1, grind);
    }

    public void Spark(int side)
    {
        // Rearming a timer to 1 lets the matching side emit on the following Spark calls.
        if(side == -1)
            effects.sparkTimerL = 1;
        else
            effects.sparkTimerR = 1;
    }

    public void Spark()
    {
        effects.sparkTimerL = 1;
        effects.sparkTimerR = 1;
    }

    public void DashSparks()
    {
        effects.dash.Play();
    }

    public void Die()
    {
        model.SetBool("Bools/Dead", true);
        // Forcing the action and face layers to full weight makes the death pose override
        // everything else at once.
        model.SetLayerWeight(actionLayer, 1);
        model.SetLayerWeight(fLayer, 1);
    }
}
