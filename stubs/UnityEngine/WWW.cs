// Stand-in for UnityEngine's WWW (Unity cannot be had here): there is no network; a request is done at once
// with an empty answer (empty text and bytes, no error). It never opens a socket.
using System;

namespace UnityEngine;

public class WWW : CustomYieldInstruction, IDisposable
{
    public readonly string url;

    public WWW(string url) { this.url = url; }

    public string text { get { return ""; } }
    public byte[] bytes { get { return new byte[0]; } }
    public string error { get { return null; } }
    public bool isDone { get { return true; } }
    public float progress { get { return 1f; } }
    public override bool keepWaiting { get { return false; } }

    public void Dispose() { }
}
