/*
 * A networked behaviour with no members of its own.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WNetriumNetworkPlayer : NetworkBehaviour
{
    
}
