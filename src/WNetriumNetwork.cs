/*
 * Spawns a networked rider for this player on the server. Pressing A sends the command, which runs
 * on the server. It finds the object tagged "Start Point" and places the system prefab and a rider
 * there. It marks the system online with this playerNum and initialises it. The rider object is
 * then spawned to clients through NetworkServer.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WNetriumNetwork : NetworkBehaviour
{
    public short playerNum;

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            CmdRiderInitNetworked();
        }
    }

    [Command]
    public void CmdRiderInitNetworked()
    {
        if (WGame.game.rider)
        {
            GameObject startPointGO = GameObject.FindWithTag("Start Point");

            WNetriumStartPoint startPoint = null;

            if(startPointGO)
            {
                startPoint = startPointGO.GetComponent<WNetriumStartPoint>();
            }

            if (startPoint)
            {
                WNetriumSystem systemInstance = Instantiate(WGame.game.systemPrefab, startPoint.transform.position, startPoint.transform.rotation);
                systemInstance.state.playerNum = playerNum;
                // A time of -1 sends PlayerInit straight to GameStart with no countdown. In race
                // mode, race.Init replaces it with the race's base time during PreInit.
                systemInstance.time = -1f;
                systemInstance.state.online = true;

                systemInstance.rider = Instantiate(WGame.game.rider, startPoint.transform.position, startPoint.transform.rotation);
                systemInstance.PreInit();
                // PreInit deactivates the system when parts are missing, so PlayerInit runs only
                // once its checks have passed.
                if (systemInstance.allOK)
                {
                    systemInstance.PlayerInit(startPoint);
                }

                NetworkServer.Spawn(systemInstance.rider.gameObject);
            }
            else
            {
                Debug.LogError("Couldn't find a start point.");
            }
        }
    }
}
