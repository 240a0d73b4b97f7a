using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The "online" level, started directly (`dotnet run --project example -- online`): the city with its
/// start point, the lobby (Q server, S host, C client) whose NetworkManager spawns the player prefab
/// (A asks the server for a rider), and the game object of the start scene, kept here by
/// debug.sceneSpecific, in free mode with Nat as its rider.
/// </summary>
public static class OnlineScene
{
    static GameObject player;

    public static void Build()
    {
        // The game object first, so it wakes before the city's mode-only objects ask for its mode.
        StartScenes.Start();
        WGame game = GameObject.FindWithTag("GameController").GetComponent<WGame>();
        game.debug.sceneSpecific = true;
        game.gameMode = WGame.WGameMode.free;
        game.rider = Riders.Prefab(0);
        CityScene.Build();

        WNetriumNetworkLobby lobby = Make.Part<WNetriumNetworkLobby>("Lobby");
        lobby.manager = lobby.gameObject.AddComponent<NetworkManager>();
        if (player == null)
            PlayerLoop.Build(() =>
            {
                player = PlayerLoop.Prefab(Make.Obj("NetworkPlayer"));
                player.AddComponent<NetworkIdentity>();
                player.AddComponent<WNetriumNetworkPlayer>();
                player.AddComponent<WNetriumNetwork>();
            });
        lobby.manager.playerPrefab = player;
    }
}
