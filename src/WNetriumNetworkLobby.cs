/*
 * Starts networking from the keyboard through the assigned NetworkManager: Q starts a server only,
 * S a host (server plus local client) and C a client. In the same frame S takes precedence over C,
 * while Q is checked on its own.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WNetriumNetworkLobby : MonoBehaviour
{
    public NetworkManager manager;
    public short playerNum;

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Q))
        {
            StartServer();
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            StartServerAndLocal();
        }
        else if (Input.GetKeyDown(KeyCode.C))
        {
            Connect();
        }
    }
   

    public void StartServer()
    {
        manager.StartServer();
    }

    public void StartServerAndLocal()
    {
        manager.StartHost();
    }
    
    public void Connect()
    {
        manager.StartClient();
    }
}
