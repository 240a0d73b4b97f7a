// Stand-in for UnityEngine's Animator and AnimationClip (Unity cannot be had here): parameters, layers with
// weights, a host-made state table of blank clips (length, loop, events, transform curves; a state's speed
// parameter), trigger transitions, IK targets kept; each engine tick advances every layer's clip, sets its
// curves and sends the events it crossed to the object's MonoBehaviours.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public enum AnimatorUpdateMode
{
    Normal,
    AnimatePhysics,
    UnscaledTime
}

public enum AvatarIKGoal
{
    LeftFoot,
    RightFoot,
    LeftHand,
    RightHand
}

public enum AvatarIKHint
{
    LeftKnee,
    RightKnee,
    LeftElbow,
    RightElbow
}

public class AnimationEvent
{
    public float time;
    public string functionName;
    public int intParameter;
    public float floatParameter;
    public string stringParameter;
    public Object objectReferenceParameter;
}

// A blank clip: its length, looping, events and the transform curves the host sets (path, "localPosition.x"...).
public class AnimationClip : Object
{
    public float length;
    public bool loop;
    public List<AnimationEvent> events = new List<AnimationEvent>();
    public List<string> curvePaths = new List<string>(), curveProperties = new List<string>();
    public List<AnimationCurve> curves = new List<AnimationCurve>();

    public AnimationClip() { }

    public AnimationClip(string name, float length, bool loop = false)
    {
        this.name = name;
        this.length = length;
        this.loop = loop;
    }

    public bool isLooping { get { return loop; } }
    public void AddEvent(AnimationEvent evt) { events.Add(evt); }

    /// <summary>
    /// This stub ignores the type; when sampled, only Transform Vector3 properties named like
    /// "localPosition.x" take effect, unlike Unity, where SetCurve binds any animatable property of
    /// the given component type.
    /// </summary>
    public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
    {
        curvePaths.Add(relativePath);
        curveProperties.Add(propertyName);
        curves.Add(curve);
    }

    // Sets each curve's value at time t on the transform property it names, under root.
    internal void Sample(Transform root, float t)
    {
        for (int i = 0; i < curves.Count; i++)
        {
            Transform tf = curvePaths[i] == "" ? root : root.Find(curvePaths[i]);
            string[] p = curveProperties[i].Split('.');
            PropertyInfo pi = typeof(Transform).GetProperty(p[0]);
            if (tf == null || pi == null) continue;
            Vector3 v = (Vector3)pi.GetValue(tf);
            v["xyz".IndexOf(p[1])] = curves[i].Evaluate(t);
            pi.SetValue(tf, v);
        }
    }
}

public struct AnimatorStateInfo
{
    public int shortNameHash;
    public int fullPathHash;
    public float normalizedTime;
    public float length;
    public bool loop;

    public int nameHash { get { return fullPathHash; } }
}

public class Animator : Behaviour, IEngineUpdate
{
    class LayerState
    {
        public string name;
        public int hash;
        public AnimationClip clip;
        public float time;
        public bool fresh = true;
    }

    // Host set-up (kept by Instantiate): the default state's clip, named states, layers, trigger transitions.
    public AnimationClip clip;
    public List<string> stateNames = new List<string>();
    public List<AnimationClip> stateClips = new List<AnimationClip>();
    public List<string> stateSpeedParameters = new List<string>();
    public List<string> layerNames = new List<string> { "Base Layer" };
    public List<float> layerWeights = new List<float> { 1f };
    public List<string> transitionTriggers = new List<string>();
    public List<string> transitionStates = new List<string>();
    public float speed = 1f;
    public AnimatorUpdateMode updateMode;
    /// <summary>
    /// This stub never reads applyRootMotion and moves nothing by root motion, unlike Unity, which
    /// moves the object by the animation's root motion while this is set.
    /// </summary>
    public bool applyRootMotion;

    [NonSerialized] Dictionary<int, float> floats;
    [NonSerialized] Dictionary<int, int> ints;
    [NonSerialized] Dictionary<int, bool> bools;
    [NonSerialized] List<LayerState> states;
    [NonSerialized] Vector3[] ikPos, hintPos;
    [NonSerialized] float[] ikPosW, hintW;
    [NonSerialized] Vector3 lookAtPos;
    [NonSerialized] float lookAtW;

    public static int StringToHash(string name)
    {
        uint h = 2166136261;
        foreach (char c in name ?? "") h = (h ^ c) * 16777619;
        return (int)h;
    }

    Dictionary<int, float> F { get { return floats ??= new Dictionary<int, float>(); } }
    Dictionary<int, int> I { get { return ints ??= new Dictionary<int, int>(); } }
    Dictionary<int, bool> B { get { return bools ??= new Dictionary<int, bool>(); } }

    public void SetFloat(string name, float value) { F[StringToHash(name)] = value; }
    public void SetFloat(int id, float value) { F[id] = value; }
    public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

    public void SetFloat(int id, float value, float dampTime, float deltaTime)
    {
        float cur = GetFloat(id);
        F[id] = dampTime <= 0f ? value : cur + (value - cur) * (1f - (float)Math.Exp(-deltaTime / dampTime));
    }

    public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
    public float GetFloat(int id) { return F.TryGetValue(id, out float v) ? v : 0f; }
    public void SetInteger(string name, int value) { I[StringToHash(name)] = value; }
    public void SetInteger(int id, int value) { I[id] = value; }
    public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
    public int GetInteger(int id) { return I.TryGetValue(id, out int v) ? v : 0; }
    public void SetBool(string name, bool value) { B[StringToHash(name)] = value; }
    public void SetBool(int id, bool value) { B[id] = value; }
    public bool GetBool(string name) { return GetBool(StringToHash(name)); }
    public bool GetBool(int id) { return B.TryGetValue(id, out bool v) && v; }

    // A trigger stays set until a transition uses it or it is reset.
    public void SetTrigger(string name) { B[StringToHash(name)] = true; }
    public void SetTrigger(int id) { B[id] = true; }
    public void ResetTrigger(string name) { B[StringToHash(name)] = false; }
    public void ResetTrigger(int id) { B[id] = false; }

    // Host side: a state with its clip (its speed times a float parameter if named); an any-state
    // transition taken when the trigger is set.
    public void AddState(string name, AnimationClip stateClip, string speedParameter = null)
    {
        stateNames.Add(name);
        stateClips.Add(stateClip);
        while (stateSpeedParameters.Count < stateNames.Count) stateSpeedParameters.Add(null);
        stateSpeedParameters[stateNames.Count - 1] = speedParameter;
    }

    public void AddTransition(string trigger, string toState)
    {
        transitionTriggers.Add(trigger);
        transitionStates.Add(toState);
    }

    public int AddLayer(string name, float weight = 1f)
    {
        layerNames.Add(name);
        Weights[layerNames.Count - 1] = weight;
        return layerNames.Count - 1;
    }

    public int layerCount { get { return layerNames.Count; } }
    public int GetLayerIndex(string name) { return layerNames.IndexOf(name); }
    public float GetLayerWeight(int layer) { return layer >= 0 && layer < Weights.Count ? layerWeights[layer] : 0f; }

    public void SetLayerWeight(int layer, float weight)
    {
        if (layer >= 0 && layer < Weights.Count) layerWeights[layer] = weight;
    }

    // Layers named without a weight start at full weight.
    List<float> Weights
    {
        get
        {
            while (layerWeights.Count < layerNames.Count) layerWeights.Add(1f);
            return layerWeights;
        }
    }

    List<LayerState> States
    {
        get
        {
            states ??= new List<LayerState>();
            while (states.Count < layerNames.Count)
            {
                bool baseLayer = states.Count == 0 && clip != null;
                string n = baseLayer ? clip.name : "";
                states.Add(new LayerState { name = n, hash = StringToHash(n), clip = baseLayer ? clip : null });
            }
            return states;
        }
    }

    bool FindState(int hash, out string name, out AnimationClip found)
    {
        for (int i = 0; i < stateNames.Count; i++)
        {
            if (StringToHash(stateNames[i]) == hash)
            {
                name = stateNames[i];
                found = stateClips[i];
                return true;
            }
        }
        bool isDefault = clip != null && StringToHash(clip.name) == hash;
        name = isDefault ? clip.name : null;
        found = isDefault ? clip : null;
        return isDefault;
    }

    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
        Play(StringToHash(stateName), layer, normalizedTime, stateName);
    }

    public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
        Play(stateNameHash, layer, normalizedTime, null);
    }

    // An unknown state plays as a blank one; a state already playing restarts only when given a time.
    void Play(int hash, int layer, float normalizedTime, string name)
    {
        // A layer of -1 always means the base layer in this stub, unlike Unity, which picks the
        // first layer holding the state. An unknown hash still replaces the layer's state with a
        // blank one here, while Unity warns that the state could not be found and leaves the layer
        // as it was.
        if (layer < 0) layer = 0;
        if (layer >= layerNames.Count) return;
        LayerState s = States[layer];
        FindState(hash, out string found, out AnimationClip c);
        if (s.hash == hash && float.IsNegativeInfinity(normalizedTime)) return;
        s.name = found ?? name;
        s.hash = hash;
        s.clip = c;
        float len = c != null ? c.length : 0f;
        s.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * len;
        s.fresh = true;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
        if (layerIndex < 0 || layerIndex >= layerNames.Count) return default;
        LayerState s = States[layerIndex];
        float len = s.clip != null ? s.clip.length : 0f;
        return new AnimatorStateInfo
        {
            shortNameHash = s.hash,
            fullPathHash = s.name != null ? StringToHash(layerNames[layerIndex] + "." + s.name) : s.hash,
            normalizedTime = len > 0f ? s.time / len : 0f,
            length = len,
            loop = s.clip != null && s.clip.loop
        };
    }

    /// <summary>
    /// This stub returns a fixed point one unit up from the object, unlike Unity, which gives the
    /// humanoid body's centre of mass.
    /// </summary>
    public Vector3 bodyPosition { get { return transform.position + transform.up; } }

    void EnsureIK()
    {
        if (ikPos != null) return;
        ikPos = new Vector3[4];
        hintPos = new Vector3[4];
        ikPosW = new float[4];
        hintW = new float[4];
    }

    public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { EnsureIK(); ikPos[(int)goal] = goalPosition; }
    public Vector3 GetIKPosition(AvatarIKGoal goal) { EnsureIK(); return ikPos[(int)goal]; }
    public void SetIKPositionWeight(AvatarIKGoal goal, float value) { EnsureIK(); ikPosW[(int)goal] = value; }
    public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { EnsureIK(); hintPos[(int)hint] = hintPosition; }
    public Vector3 GetIKHintPosition(AvatarIKHint hint) { EnsureIK(); return hintPos[(int)hint]; }
    public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { EnsureIK(); hintW[(int)hint] = value; }
    public void SetLookAtPosition(Vector3 lookAtPosition) { lookAtPos = lookAtPosition; }
    public Vector3 GetLookAtPosition() { return lookAtPos; }

    /// <summary>
    /// This stub keeps only the overall weight and ignores the body, head, eyes and clamp weights,
    /// unlike Unity, which applies each of them to the look-at pose.
    /// </summary>
    public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
    {
        lookAtW = weight;
    }

    /// <summary>
    /// This stub never sends OnAnimatorIK and applies no IK or look-at targets, unlike Unity, which
    /// calls OnAnimatorIK for layers with an IK pass and poses the humanoid toward the set goals.
    /// </summary>
    void IEngineUpdate.EngineUpdate()
    {
        for (int i = 0; i < transitionTriggers.Count; i++)
        {
            int h = StringToHash(transitionTriggers[i]);
            if (GetBool(h))
            {
                B[h] = false;
                // The jump happens at once on the base layer with no cross-fade, unlike Unity,
                // where a transition blends from the old state over its duration.
                Play(transitionStates[i], 0, 0f);
            }
        }
        // AnimatePhysics is stepped like Normal in this stub, once per engine tick with
        // Time.deltaTime, unlike Unity, which advances such an Animator in the physics loop.
        float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
        List<KeyValuePair<float, AnimationEvent>> due = new List<KeyValuePair<float, AnimationEvent>>();
        for (int l = 0; l < States.Count; l++)
        {
            LayerState s = states[l];
            AnimationClip c = s.clip;
            int stateIndex = stateNames.IndexOf(s.name);
            float ldt = stateIndex >= 0 && stateIndex < stateSpeedParameters.Count && stateSpeedParameters[stateIndex] != null ? dt * GetFloat(stateSpeedParameters[stateIndex]) : dt;
            if (c == null || ldt <= 0f || c.length <= 0f)
            {
                continue;
            }
            float t0 = s.time, t1 = c.loop ? t0 + ldt : Math.Min(t0 + ldt, c.length);
            if (t1 <= t0 && !s.fresh) continue;
            // Events fire on layers with weight (the base layer always has it).
            if (l == 0 || GetLayerWeight(l) > 0f)
            {
                for (int k = (int)(t0 / c.length); k * c.length <= t1; k++)
                {
                    foreach (AnimationEvent e in c.events)
                    {
                        float at = k * c.length + e.time;
                        if ((at > t0 || (s.fresh && at == t0)) && at <= t1) due.Add(new KeyValuePair<float, AnimationEvent>(at - t0, e));
                    }
                    if (!c.loop) break;
                }
            }
            s.time = t1;
            s.fresh = false;
            // This stub sets each layer's curves at full strength whatever the layer's weight, so
            // a later layer overwrites an earlier one, unlike Unity, which blends layers by their
            // weights.
            c.Sample(transform, c.loop ? t1 % c.length : t1);
        }
        due.Sort((a, b) => a.Key.CompareTo(b.Key));
        foreach (KeyValuePair<float, AnimationEvent> d in due)
        {
            gameObject.SendMessage(d.Value.functionName, Argument(d.Value));
        }
    }

    // The parameter the receiving method takes: string, float, int, an Object or the event itself.
    object Argument(AnimationEvent e)
    {
        foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
        {
            for (Type t = m.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != e.functionName) continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length == 0) return null;
                    Type p = ps[0].ParameterType;
                    if (p == typeof(string)) return e.stringParameter;
                    if (p == typeof(float)) return e.floatParameter;
                    if (p == typeof(int)) return e.intParameter;
                    if (p == typeof(AnimationEvent)) return e;
                    return e.objectReferenceParameter;
                }
            }
        }
        return null;
    }
}
