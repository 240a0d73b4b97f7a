// Stand-in for UnityEngine's LayerMask (Unity cannot be had here): a 32-bit layer mask and the project's layer names.
using System;

namespace UnityEngine;

public struct LayerMask
{
    static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
    int mask;

    public int value { get { return mask; } set { mask = value; } }

    public static implicit operator int(LayerMask m) { return m.mask; }
    public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

    // Host side: names a layer (the project's tag manager).
    public static void SetLayerName(int layer, string name) { names[layer] = name ?? ""; }
    public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name); }
    public static int GetMask(params string[] layerNames)
    {
        int m = 0;
        foreach (string n in layerNames)
        {
            int l = NameToLayer(n);
            m |= l >= 0 ? 1 << l : 0;
        }
        return m;
    }
}
