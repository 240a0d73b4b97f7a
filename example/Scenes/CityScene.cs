using UnityEngine;

/// <summary>
/// The "city" level (the tutorial loads it too, in its forced free mode). The start point faces
/// +z at the origin; ahead a bush and a metal rail (feet line 2.5 up, z 110 to 190), on the right
/// a wall (face at x 12, z 40 to 200, 20 high), on the left a launch ramp (x -60 to -20, 20 degrees, top 10 up at
/// z 88), behind twenty electric grates (the hazard, from z -40 to -230), all round
/// the city limits 600 units out. Units are a quarter metre.
/// </summary>
public static class CityScene
{
    public static void Build()
    {
        SystemPrefab.Layers();
        Box("ground", Vector3.down, new Vector3(1200f, 2f, 1200f), SystemPrefab.GroundLayer);
        for (int i = 0; i < 4; i++)
        {
            // The city limits, a wall round the ground 600 units out each way.
            Vector3 side = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward;
            Box("limit", side * 602f + Vector3.up * 20f, i % 2 == 0 ? new Vector3(1208f, 40f, 4f) : new Vector3(4f, 40f, 1208f), 0);
        }

        GameObject start = Make.Obj("StartPoint");
        start.tag = "Start Point";
        WNetriumStartPoint sp = start.AddComponent<WNetriumStartPoint>();
        sp.anim = start.AddComponent<Animator>();
        // The rider hops in: 10 up and 10 forward, relative to the start point.
        sp.startVelocity = new Vector3(0f, 10f, 10f);

        // The rail: three waypoints facing along it; the Grindable adds their GrindableWaypoints,
        // trigger capsules, tag and layer when it wakes. Each segment also carries its solid bar,
        // which the rider's grind check (ignoring triggers) finds.
        GameObject rail = Make.Obj("rail");
        rail.tag = "Grindable";
        Grindable grindable = rail.AddComponent<Grindable>();
        grindable.material = Grindable.RailMaterial.metal;
        grindable.thickness = 0.6f;
        grindable.waypoints = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            Transform w = Make.Obj("waypoint" + i, rail.transform, new Vector3(0f, 2.5f, 110f + 40f * i)).transform;
            grindable.waypoints[i] = w;
            if (i < 2)
            {
                BoxCollider bar = w.gameObject.AddComponent<BoxCollider>();
                bar.center = new Vector3(0f, -0.3f, 20f);
                bar.size = new Vector3(0.5f, 0.6f, 40f);
            }
        }

        Box("wall", new Vector3(14f, 10f, 120f), new Vector3(4f, 20f, 160f), 0);

        GameObject ramp = Box("ramp", Vector3.zero, new Vector3(40f, 4f, 30f), SystemPrefab.GroundLayer);
        ramp.transform.rotation = Quaternion.Euler(-20f, 0f, 0f);
        // The low edge of its top face meets the ground at (-40, 0, 60).
        ramp.transform.position = new Vector3(-40f, 0f, 60f) + ramp.transform.forward * 15f - ramp.transform.up * 2f;

        Trigger("bush", new Vector3(0f, 2f, 45f), new Vector3(6f, 4f, 6f), "Foliage");
        Trigger("bush", new Vector3(-20f, 2f, 30f), new Vector3(6f, 4f, 6f), "Foliage");
        // The hazard: electric grates across the way behind, every 10 units from z -40 to -230.
        for (int i = 0; i < 20; i++)
            Trigger("grate", new Vector3(0f, 0.5f, -40f - 10f * i), new Vector3(40f, 1f, 2f), "Hazard");
        GraffitiParts.City();
        RaceParts.Checkpoints();
        CityLife.Build();
        CityMissions.Build();
    }

    public static GameObject Box(string name, Vector3 position, Vector3 size, int layer)
    {
        GameObject go = Make.Obj(name, null, position);
        go.layer = layer;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static void Trigger(string name, Vector3 position, Vector3 size, string tag)
    {
        GameObject go = Make.Obj(name, null, position);
        go.tag = tag;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
    }
}
