using UnityEngine;
using Xunit;

/// <summary>
/// Tagging the city's spots through the rhythm bar (spot_a: segments of 1.5, 1.5 and
/// 2 s, the first with one press zone from 0.3 to 0.7) and spraying the van by the start point.
/// </summary>
public class GraffitiTests : GameTest
{
    WNetriumSystem system;
    WGraffiti graffiti;

    /// <summary>
    /// Free ride in the city, Nat, past the countdown; then ride ahead for the seconds, brake to
    /// a stop at a spot (1.6 s: spot_a, 3.1 s: spot_c) and hold tag.
    /// </summary>
    void Launch(float ride = 0f)
    {
        Start();
        Run("click mode_free\nclick level_city\nclick launch\nwait 3.2");
        system = Object.FindObjectOfType<WNetriumSystem>();
        graffiti = system.graffiti;
        if (ride > 0f)
            Run("hold UpArrow\nwait " + ride + "\nrelease UpArrow\nkey DownArrow 0.2\nhold T\nwait 0.1");
    }

    /// <summary>Presses and lets go of tagPress in turn, as a player follows the bar, until the test holds.</summary>
    void Play(System.Func<bool> until)
    {
        for (int i = 0; i < 40 && !until(); i++)
            Run("hold X\nwait 0.5\nrelease X\nwait 0.5");
    }

    [Fact]
    public void TaggingASpotFillsTheBarIntoATagThrowupAndPiece()
    {
        Launch(1.6f);
        WGraffitiSpot spot = Find<WGraffitiSpot>("spot_a");
        Assert.True(graffiti.onscreen);
        Assert.Equal(spot, system.rider.state.currentSpot);
        Assert.Equal(spot.lockPoint.position, system.rider.transform.position);
        Assert.False(spot.markers[1].gameObject.activeSelf);

        string[] kinds = { "tag", "throwup", "piece" };
        int[] scores = { 500, 1500, 3500 };
        string[] bonuses = { "+2.0", "+4.0", "+10.0" };
        for (int i = 0; i < 3; i++)
        {
            Play(() => system.score >= scores[i]);
            Assert.Equal(scores[i], system.score);
            Assert.Equal(i + 1, spot.pattern.value);
            Assert.Equal(kinds[i], spot.pattern.state.ToString());
            Assert.Contains("addedTime: " + bonuses[i] + " secs", Run("screen"));
        }
        Run("release T\nwait 3");
        Assert.True(spot.done);
        Assert.False(graffiti.onscreen);
        Assert.Contains(spot, graffiti.spotsDone);
        Assert.Contains("score: 3500", Run("screen"));

        // Done, it is not offered again: tag held on its ground does nothing.
        Run("hold T\nwait 0.5");
        Assert.DoesNotContain(spot, system.rider.state.spots);
        Assert.False(graffiti.onscreen);
    }

    [Fact]
    public void OnlyHoldingInsideAZoneFillsAndLeavingEarlyLeavesTheSpotUnfinished()
    {
        Launch(1.6f);
        WGraffitiSpot spot = Find<WGraffitiSpot>("spot_a");
        // Held before the zone (0.3 to 0.7): the bar stalls short of it.
        Run("hold X\nwait 1.5");
        float stalled = graffiti.bar.value;
        Assert.InRange(stalled, 0.05f, 0.3f);
        Run("wait 0.5");
        Assert.Equal(stalled, graffiti.bar.value, 2);
        // Let go, it runs into the zone and stalls there, nothing painted yet.
        Run("release X\nwait 1.5");
        stalled = graffiti.bar.value;
        Assert.InRange(stalled, 0.3f, 0.45f);
        Run("wait 0.5");
        Assert.Equal(stalled, graffiti.bar.value, 2);
        Assert.Equal(0f, spot.pattern.value);
        // Held inside, it fills and paints the spot.
        Run("hold X\nwait 0.3");
        Assert.InRange(spot.pattern.value, stalled + 0.1f, graffiti.bar.value);
        Assert.True(graffiti.bar.value < 0.7f);

        Run("release T\nrelease X\nwait 0.5");
        float painted = spot.pattern.value;
        Assert.False(graffiti.onscreen);
        Assert.Equal(GraffitiSpotBar.GraffitiState.unfinished, spot.pattern.state);
        Assert.True(spot.markers[1].gameObject.activeSelf);
        Assert.Equal(0, system.score);
        // Offered again, it goes on from where it was left.
        Run("hold T\nwait 0.1");
        Assert.True(graffiti.onscreen);
        Assert.Equal(painted, graffiti.bar.value);
        Play(() => system.score > 0);
        Assert.Equal(500, system.score);
    }

    [Fact]
    public void ALinkedSpotIsNotOfferedAndFollowsItsParent()
    {
        Launch(3.1f);
        WGraffitiSpot parent = Find<WGraffitiSpot>("spot_c"), top = Find<WGraffitiSpot>("spot_c_top");
        Assert.True(top.done);
        Assert.False(top.GetComponent<Collider>().enabled);
        Assert.False(top.markers[1].gameObject.activeSelf);
        Assert.Equal(parent, system.rider.state.currentSpot);

        Play(() => system.score > 0);
        Assert.Equal(1f, top.pattern.value);
        Assert.Equal(parent.stages, top.stages);
        Assert.Equal(parent.sprites[1].sprite, top.sprites[1].sprite);
        Assert.Equal(parent.sprites[1].color, top.sprites[1].color);
        Assert.Equal(new[] { parent }, graffiti.spotsDone);
    }

    [Fact]
    public void SprayingTheVanFillsItUntilItIsDone()
    {
        Launch();
        WSprayable van = Find<WSprayable>("van_paint");
        Material paint = van.mesh.materials[0];
        GameObject can = system.rider.anim.sprayCan.gameObject;
        Run("hold T\nwait 1");
        Assert.True(can.activeSelf);
        Run("release T\nwait 0.5");
        Assert.False(can.activeSelf);
        Assert.Equal(0.5f, van.sprayRate, 1);
        Assert.Equal(van.sprayRate, paint.GetFloat("_Sprayed"));
        Assert.False(van.done);

        Run("hold T\nwait 1.2");
        Assert.True(van.done);
        Assert.False(can.activeSelf);
        Assert.Equal(1f, paint.GetFloat("_Sprayed"));
        Assert.Equal(system.rider.handling.tagging.sprayColour, paint.GetColor("_SprayColor"));
        Assert.False(van.colliders[0].enabled);
        Assert.Empty(system.rider.state.sprayables);
        Assert.Null(graffiti.sprayTarget);
    }
}
