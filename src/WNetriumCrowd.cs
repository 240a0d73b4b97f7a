/*
 * At Awake, fills the box volume with copies clones of every pedestrian model, each at a random
 * point with a random yaw and parented to this object, then disables the collider.
 */
using UnityEngine;

public class WNetriumCrowd : MonoBehaviour
{
    public BoxCollider volume;
    public int copies;
    public WPedestrian[] models;

    void Awake()
    {
        Vector3 extents = volume.size / 2.0f;
        Vector3 p       = transform.position;

        for (int i = copies; i > 0; i--) {
            foreach (WPedestrian model in models) {
                // z is fixed at 0, so clones lie in the volume's local X-Y plane around this
                // object's position.
                Vector3 rel  = new Vector3(Random.Range(-extents.x, extents.x), Random.Range(-extents.y, extents.y), 0.0f);
                Vector3 pos  = p + (transform.rotation * rel);
                Quaternion rot = Quaternion.Euler(new Vector3(0, Random.Range(0, 359), 0));

                WPedestrian clone = Instantiate(model, pos, rot);
                clone.transform.SetParent(transform);
            }
        }

        volume.enabled = false;
    }
}
