// Stand-in for Unity's UNet high-level API (Unity cannot be had here): one process, no sockets. A server is a
// flag owned by its NetworkManager; host and client spawn the player prefab for the local player; [Command]
// methods simply run where they are called.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking;

[AttributeUsage(AttributeTargets.Method)]
public class CommandAttribute : Attribute
{
    public int channel;
}

[AttributeUsage(AttributeTargets.Method)]
public class ClientRpcAttribute : Attribute
{
    public int channel;
}

[AttributeUsage(AttributeTargets.Field)]
public class SyncVarAttribute : Attribute
{
    public string hook;
}

public class NetworkBehaviour : MonoBehaviour
{
    public bool isServer { get; internal set; }
    public bool isClient { get; internal set; }
    public bool isLocalPlayer { get; internal set; }
    public bool hasAuthority { get; internal set; }
}

public sealed class NetworkIdentity : MonoBehaviour
{
    public bool serverOnly, localPlayerAuthority;
    public uint netId { get; internal set; }
    public bool isServer { get; internal set; }
    public bool isClient { get; internal set; }
    public bool isLocalPlayer { get; internal set; }
    public bool hasAuthority { get; internal set; }
}

public class NetworkClient
{
    public bool isConnected { get; internal set; }
}

public sealed class NetworkServer
{
    internal static NetworkManager owner;
    static uint nextId;
    static List<GameObject> spawned = new List<GameObject>();

    public static bool active { get { return owner != null; } }

    // Records the object as spawned by the server and gives it a network id; one without a
    // NetworkIdentity is refused.
    public static void Spawn(GameObject obj)
    {
        if (!active)
        {
            Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
            return;
        }
        if (obj.GetComponent<NetworkIdentity>() == null)
        {
            Debug.LogError("Spawn: " + obj + " has no NetworkIdentity, so it is not spawned.");
            return;
        }
        spawned.RemoveAll(g => g == null);
        if (!spawned.Contains(obj)) spawned.Add(obj);
        // Spawn only numbers the object and marks it as server-side. UNet's Spawn would also send
        // a spawn message so that each connected client creates its own copy; nothing is sent
        // here.
        foreach (NetworkIdentity id in obj.GetComponents<NetworkIdentity>())
        {
            if (id.netId == 0) id.netId = ++nextId;
            id.isServer = true;
        }
        foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.isServer = true;
    }

    internal static void Shutdown()
    {
        foreach (GameObject g in spawned) Object.Destroy(g);
        spawned.Clear();
        if (owner.client != null) owner.client.isConnected = false;
        owner = null;
    }
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager singleton;
    public GameObject playerPrefab;
    public string networkAddress = "localhost";
    public int networkPort = 7777;
    public NetworkClient client;
    GameObject localPlayer;

    public bool isNetworkActive { get { return NetworkServer.owner == this || client != null; } }

    void Awake() { singleton = this; }

    public bool StartServer()
    {
        if (NetworkServer.active) return false;
        singleton = this;
        NetworkServer.owner = this;
        return true;
    }

    public NetworkClient StartHost()
    {
        return StartServer() ? StartClient() : null;
    }

    // Connects to the server of this process, if one runs; the connection spawns the local player.
    public NetworkClient StartClient()
    {
        singleton = this;
        // networkAddress and networkPort are never read. UNet's StartClient connects to them,
        // while here the client counts as connected only if this process runs a server.
        client = new NetworkClient { isConnected = NetworkServer.active };
        if (client.isConnected && playerPrefab != null)
        {
            localPlayer = Instantiate(playerPrefab);
            foreach (NetworkIdentity id in localPlayer.GetComponents<NetworkIdentity>()) id.isClient = id.isLocalPlayer = id.hasAuthority = true;
            foreach (NetworkBehaviour b in localPlayer.GetComponents<NetworkBehaviour>()) b.isClient = b.isLocalPlayer = b.hasAuthority = true;
            NetworkServer.Spawn(localPlayer);
        }
        return client;
    }

    public void StopClient()
    {
        if (localPlayer != null) Destroy(localPlayer);
        client = null;
    }

    public void StopServer()
    {
        if (NetworkServer.owner == this) NetworkServer.Shutdown();
    }

}
