// Stand-in for Unity's coroutine scheduler and yield instructions (Unity cannot be had here): a coroutine runs
// to its first yield at once, then PlayerLoop resumes it in the phase its yield asks for; nested iterators and
// awaited coroutines resume their parent as soon as they end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForFixedUpdate : YieldInstruction
{
}

public sealed class WaitForEndOfFrame : YieldInstruction
{
}

// Polled once a frame (after Update) until keepWaiting is false.
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current { get { return null; } }
    public bool MoveNext() { return keepWaiting; }
    public virtual void Reset() { }
}

public class WaitForSecondsRealtime : CustomYieldInstruction
{
    public float waitTime;
    float end = -1f;

    public WaitForSecondsRealtime(float time) { waitTime = time; }

    public override bool keepWaiting
    {
        get
        {
            if (end < 0f) end = Time.realtimeSinceStartup + waitTime;
            if (Time.realtimeSinceStartup < end) return true;
            end = -1f;
            return false;
        }
    }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting { get { return !predicate(); } }
}

public sealed class WaitWhile : CustomYieldInstruction
{
    Func<bool> predicate;
    public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting { get { return predicate(); } }
}

public sealed class Coroutine : YieldInstruction
{
    internal const int Frame = 0, Fixed = 1, EndOfFrame = 2;
    internal MonoBehaviour owner;
    internal IEnumerator root;
    internal bool done;
    Stack<IEnumerator> stack = new Stack<IEnumerator>();
    object wait;
    double until;
    int frame, ticket;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        root = routine;
        stack.Push(routine);
    }

    int Phase { get { return wait is WaitForFixedUpdate ? Fixed : wait is WaitForEndOfFrame ? EndOfFrame : Frame; } }
    bool Alive { get { return !owner.destroyed && owner.go.activeInHierarchy; } }

    bool Ready()
    {
        switch (wait)
        {
            case WaitForFixedUpdate _:
            case WaitForEndOfFrame _:
                return true;
            case Coroutine c:
                return c.done;
            case WaitForSeconds _:
                return frame < Time.frameCount && Time.frameTime >= until;
            case CustomYieldInstruction y:
                return frame < Time.frameCount && !y.keepWaiting;
            default:
                return frame < Time.frameCount;
        }
    }

    // Resumes, in start order, the coroutines of this phase that were waiting when the pass began.
    internal static void Run(int phase)
    {
        List<(Coroutine, int)> due = new List<(Coroutine, int)>();
        foreach (Coroutine c in PlayerLoop.coroutines)
        {
            if (!c.done && c.Phase == phase) due.Add((c, c.ticket));
        }
        foreach ((Coroutine c, int t) in due)
        {
            if (c.done || c.ticket != t) continue;
            if (!c.Alive)
            {
                c.done = true;
                continue;
            }
            try
            {
                if (c.Ready()) c.Step();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                c.Finish();
            }
        }
    }

    internal void Step()
    {
        ticket++;
        try
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more = top.MoveNext();
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) break;
                    continue;
                }
                object y = top.Current;
                frame = Time.frameCount;
                if (y is WaitForSeconds w) until = Time.frameTime + w.seconds;
                else if (y is Coroutine c && c.done || y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                else if (y is IEnumerator e && !(y is CustomYieldInstruction))
                {
                    stack.Push(e);
                    continue;
                }
                wait = y;
                return;
            }
        }
        catch (Exception e)
        {
            // The exception is logged as a plain Error with its text, while Unity reports an
            // exception thrown in a coroutine through LogException, with the Exception log type.
            Debug.LogError(e.ToString());
        }
        Finish();
    }

    // Ends it and resumes at once the coroutines that were waiting for it.
    void Finish()
    {
        if (done && wait == null && stack.Count == 0) return;
        done = true;
        wait = null;
        stack.Clear();
        foreach (Coroutine c in PlayerLoop.coroutines.ToArray())
        {
            if (!c.done && c.wait == this && c.Alive) c.Step();
        }
    }
}
