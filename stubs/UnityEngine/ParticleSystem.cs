// Stand-in for UnityEngine's ParticleSystem (Unity cannot be had here): nothing is drawn; particles are counted
// (emitted by Emit or by the emission rate while playing, gone after their start lifetime); the modules are
// structs that read and write through to their system, as in Unity.
using System.Collections.Generic;

namespace UnityEngine;

public sealed class ParticleSystem : Component, IEngineUpdate
{
    public struct MinMaxCurve
    {
        public float constantMin, constantMax;

        public MinMaxCurve(float constant) { constantMin = 0f; constantMax = constant; }
        public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }

        public float constant { get { return constantMax; } set { constantMax = value; } }
        public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
    }

    public struct MainModule
    {
        readonly ParticleSystem ps;
        internal MainModule(ParticleSystem ps) { this.ps = ps; }

        public float duration { get { return ps.duration; } set { ps.duration = value; } }
        public bool loop { get { return ps.loop; } set { ps.loop = value; } }
        public float startSizeMultiplier { get { return ps.startSize; } set { ps.startSize = value; } }
        public float startSpeedMultiplier { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
        public float startLifetimeMultiplier { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
    }

    public struct EmissionModule
    {
        readonly ParticleSystem ps;
        internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

        public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
        public MinMaxCurve rateOverTime { get { return ps.rate; } set { ps.rate = value; } }
        public float rateOverTimeMultiplier { get { return ps.rate.constantMax; } set { ps.rate.constantMax = value; } }
    }

    float duration = 5f, startSize = 1f, startSpeed = 5f, startLifetime = 5f, played, owed;
    bool loop = true, emissionEnabled = true, playing, paused;
    MinMaxCurve rate = new MinMaxCurve(10f);
    // (time of death, count) of each batch of particles alive.
    List<KeyValuePair<float, int>> alive = new List<KeyValuePair<float, int>>();

    public MainModule main { get { return new MainModule(this); } }
    public EmissionModule emission { get { return new EmissionModule(this); } }
    public bool isPlaying { get { return playing && !paused; } }
    public bool isPaused { get { return paused; } }
    public bool isStopped { get { return !playing && particleCount == 0; } }

    public int particleCount
    {
        get
        {
            int n = 0;
            foreach (KeyValuePair<float, int> b in alive) n += b.Value;
            return n;
        }
    }

    /// <summary>
    /// Play acts on this system only. Unity's Play, Stop, Pause and Clear take a withChildren
    /// argument, true by default, that reaches child systems too.
    /// </summary>
    public void Play()
    {
        if (!playing) played = 0f;
        playing = true;
        paused = false;
    }

    public void Stop() { playing = paused = false; }
    public void Pause() { paused = playing; }
    public void Clear() { alive.Clear(); }

    public void Emit(int count)
    {
        if (count > 0) alive.Add(new KeyValuePair<float, int>(Time.time + startLifetime, count));
    }

    void IEngineUpdate.EngineUpdate()
    {
        if (!paused) alive.RemoveAll(b => b.Key <= Time.time);
        if (!isPlaying) return;
        played += Time.deltaTime;
        if (emissionEnabled)
        {
            // Only constantMax is read here. A curve built from two constants therefore emits at
            // the upper rate, rather than at a random rate between them as in Unity.
            owed += rate.constantMax * Time.deltaTime;
            Emit((int)owed);
            owed -= (int)owed;
        }
        if (!loop && played >= duration) playing = false;
    }
}
