using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Graffiti as the scenes hold it: the rhythm bar's clips and fixed patterns in the system prefab,
/// and in the city three spots on the wall's face (x 12) at z 50, 75 and 100, the last with a
/// linked spot above it, and a sprayable van parked left of the start point.
/// A pattern is one row a segment: its time, then start and end of each press.
/// </summary>
public static class GraffitiParts
{
    /// <summary>
    /// The bar's animator: In runs the bar at its end, Out stops it, Level and Done play while
    /// a finished segment pauses it. Its own fixed patterns show until a spot brings its own.
    /// </summary>
    public static void Bar(WGraffiti g)
    {
        Animator a = g.anim.bar;
        a.AddState("In", Riders.Clip("In", 0.25f, false, "Run", 0.25f, 0));
        a.AddState("Out", Riders.Clip("Out", 0.25f, false, "Stop", 0f, 0));
        a.AddState("Level", Riders.Clip("Level", g.levelPause, false));
        a.AddState("Done", Riders.Clip("Done", 1f, false));
        foreach (string s in new[] { "In", "Out", "Level", "Done" })
            a.AddTransition("Bar/" + s, s);
        float[][] rows = { new[] { 1f, 0.3f, 0.7f }, new[] { 1f, 0.2f, 0.45f, 0.6f, 0.85f }, new[] { 1f, 0.1f, 0.3f, 0.4f, 0.6f, 0.7f, 0.9f } };
        for (int i = 0; i < 3; i++)
            g.bar.segments[i].pattern = new GraffitiRhythmPattern { presses = Presses(rows[i]) };
    }

    public static void City()
    {
        Spot("spot_a", new Vector3(11.9f, 6f, 50f), new[] { 1.5f, 0.3f, 0.7f }, new[] { 1.5f, 0.2f, 0.45f, 0.6f, 0.85f }, new[] { 2f, 0.15f, 0.35f, 0.5f, 0.65f, 0.75f, 0.9f });
        Spot("spot_b", new Vector3(11.9f, 6f, 75f), new[] { 1f, 0.4f, 0.8f }, new[] { 1.5f, 0.1f, 0.5f, 0.65f, 0.9f }, new[] { 2f, 0.2f, 0.4f, 0.55f, 0.85f });
        WGraffitiSpot c = Spot("spot_c", new Vector3(11.9f, 6f, 100f), new[] { 2f, 0.2f, 0.5f, 0.65f, 0.9f }, new[] { 2f, 0.1f, 0.4f, 0.55f, 0.8f }, new[] { 2.5f, 0.1f, 0.3f, 0.4f, 0.6f, 0.7f, 0.9f });
        WGraffitiSpot top = Spot("spot_c_top", new Vector3(11.9f, 16f, 100f));
        c.linkedTo.Add(top);

        // The van: its body solid, its sprayable side a trigger reaching into the lane.
        GameObject body = CityScene.Box("van", new Vector3(-10f, 3f, 2f), new Vector3(6f, 6f, 14f), 0);
        GameObject side = Make.Obj("van_paint", body.transform);
        side.tag = "Sprayable";
        BoxCollider zone = side.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.center = new Vector3(6f, 0f, 13f);
        zone.size = new Vector3(18f, 10f, 18f);
        WSprayable s = side.AddComponent<WSprayable>();
        s.mesh = body.GetComponent<MeshRenderer>();
        s.mesh.sharedMaterials = new[] { new Material { name = "van paint" } };
        s.colliders = new Collider[] { zone };
        s.sprayTime = 2f;
        s.sprayColour = Color.white;
    }

    /// <summary>
    /// A spot on a wall face that looks west, 6 up: its trigger covers the ground 13 out and 8
    /// either way along the wall; the rider locks 4 out at its foot, facing the wall.
    /// </summary>
    public static WGraffitiSpot Spot(string name, Vector3 position, params float[][] segments)
    {
        GameObject go = Make.Obj(name, null, position);
        go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        go.tag = "Graffiti";
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, -4f, -6.5f);
        box.size = new Vector3(16f, 6f, 13f);
        WGraffitiSpot spot = go.AddComponent<WGraffitiSpot>();
        spot.sprites = new[] { Sprite("sprite0", go.transform), Sprite("sprite1", go.transform) };
        spot.alphaMask = new Texture2D(64, 64);
        Transform sparkle = Make.Part<ParticleSystem>("markerSparkle", go.transform).transform;
        spot.markers = new[] { Make.Obj("markerIcon", go.transform).transform, Make.Obj("markerArrow", go.transform, Vector3.back).transform, sparkle };
        spot.lockPoint = Make.Obj("lockPoint", go.transform, new Vector3(0f, -6f, -4f)).transform;
        spot.pattern.segments = new GraffitiSpotSegment[segments.Length];
        for (int i = 0; i < segments.Length; i++)
            spot.pattern.segments[i] = new GraffitiSpotSegment { time = segments[i][0], pattern = new GraffitiSpotPattern { presses = Presses(segments[i]) } };
        return spot;
    }

    static SpriteRenderer Sprite(string name, Transform parent)
    {
        SpriteRenderer r = Make.Part<SpriteRenderer>(name, parent, Vector3.back * 0.1f);
        r.sharedMaterial = new Material { name = "decal" };
        return r;
    }

    static List<GraffitiRhythmPress> Presses(float[] row)
    {
        List<GraffitiRhythmPress> presses = new List<GraffitiRhythmPress>();
        for (int i = 1; i + 1 < row.Length; i += 2)
            presses.Add(new GraffitiRhythmPress(row[i], row[i + 1]));
        return presses;
    }
}
