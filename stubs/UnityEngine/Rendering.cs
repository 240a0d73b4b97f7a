// Stand-in for UnityEngine's renderers, materials, textures, sprites, lights and cloth (Unity cannot be had
// here): nothing is drawn; the values the game sets and reads back are kept (a material is a property table).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Material : Object
{
    Dictionary<string, object> props = new Dictionary<string, object>();

    public Material() { }

    public Material(Material source)
    {
        name = source.name;
        props = new Dictionary<string, object>(source.props);
    }

    object Get(string key) { return props.TryGetValue(key, out object v) ? v : null; }

    public void SetColor(string name, Color value) { props[name] = value; }
    public Color GetColor(string name) { return Get(name) is Color c ? c : default; }
    public void SetFloat(string name, float value) { props[name] = value; }
    public float GetFloat(string name) { return Get(name) is float f ? f : 0f; }
    public void SetTexture(string name, Texture value) { props[name] = value; }
    public Texture GetTexture(string name) { return Get(name) as Texture; }
    public void SetTextureOffset(string name, Vector2 value) { props[name + "_Offset"] = value; }
    public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset") is Vector2 v ? v : Vector2.zero; }

    public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
    public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
}

public class Texture : Object
{
    public int width, height;
}

public sealed class Texture2D : Texture
{
    public Texture2D() { }

    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
    }
}

public sealed class Sprite : Object
{
    public Rect rect, textureRect;
    public Texture2D texture;

    public Sprite() { }

    public Sprite(Rect rect, Texture2D texture = null)
    {
        this.rect = textureRect = rect;
        this.texture = texture;
    }
}

// sharedMaterials are the scene's; the first read of material(s) gives this renderer its own copies.
public class Renderer : Component
{
    public bool enabled = true;
    public string sortingLayerName = "Default";
    public int sortingOrder;
    Material[] mats = new Material[0];
    [NonSerialized] bool own;

    public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); own = false; } }
    public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { sharedMaterials = new[] { value }; } }
    public Material[] materials { get { Own(); return (Material[])mats.Clone(); } set { sharedMaterials = value; own = true; } }
    public Material material { get { Own(); return sharedMaterial; } set { materials = new[] { value }; } }
    /// <summary>
    /// The bounds here are a box centred on the transform's position, with its lossy scale as the
    /// size. Unity's bounds instead enclose the rendered mesh or sprite in world space.
    /// </summary>
    public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

    void Own()
    {
        if (own) return;
        own = true;
        for (int i = 0; i < mats.Length; i++)
        {
            if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
        }
    }
}

public class MeshRenderer : Renderer
{
}

public class SkinnedMeshRenderer : Renderer
{
}

public sealed class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
    public bool flipX, flipY;
}

public sealed class TrailRenderer : Renderer
{
    public float time = 5f, startWidth = 1f, endWidth = 1f;
    public bool emitting = true;

    /// <summary>
    /// Clear does nothing in this stub, unlike Unity, which removes every point of the trail.
    /// </summary>
    public void Clear() { }
}

public sealed class Light : Behaviour
{
    public float range = 10f, intensity = 1f;
    public Color color = Color.white;
}

public class Cloth : Component
{
    public bool enabled = true;
}
