/*
 * Starts the online scene twice. First, key S brings up a host whose local NetworkPlayer gets a
 * networked rider at the start point. Then key Q starts a server with no player, and key C
 * connects a client, which gets one.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class OnlineTests : GameTest
{
    [Fact]
    public void HostSpawnsARiderThatRidesWithNoClockAndNoPausingAndServerAndClientStart()
    {
        Start("online");
        Run("key S");
        Assert.True(NetworkServer.active);
        Assert.True(Find<WNetriumNetwork>("NetworkPlayer(Clone)").isLocalPlayer);

        string screen = Run("key A\nscreen");
        WNetriumSystem system = Object.FindObjectOfType<WNetriumSystem>();
        Vector3 start = GameObject.FindWithTag("Start Point").transform.position;
        Assert.True(system.allOK && system.rider.isActiveAndEnabled);
        Assert.True(Vector3.Distance(start, system.rider.transform.position) < 1f);
        Assert.NotEqual(0u, system.rider.GetComponent<NetworkIdentity>().netId);
        // An online ride shows the speedometre but no race clock.
        Assert.DoesNotContain("time:", screen);
        Assert.Contains("speedometre:", screen);

        Run("hold UpArrow\nwait 2\nkey Escape");
        // Escape neither pauses nor leaves pausing allowed, and two seconds of holding up carry
        // the rider more than 30 units along z.
        Assert.False(system.state.canPause || system.state.pause);
        Assert.True(system.rider.transform.position.z - start.z > 30f);

        Start("online");
        Run("key Q");
        Assert.True(NetworkServer.active);
        Assert.Null(Find<WNetriumNetwork>("NetworkPlayer(Clone)"));
        Run("key C");
        Assert.True(NetworkManager.singleton.client.isConnected);
        Assert.NotNull(Find<WNetriumNetwork>("NetworkPlayer(Clone)"));
    }
}
