/*
 * Holds a serialized list of rider entries on this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class WNetriumRiderData : MonoBehaviour
{
    public List<WNetriumRiderDataRider> riders;
}
