using UnityEngine;

/// <summary>
/// Pushes a player's body back out of this prop while they touch.
/// </summary>
public class WProp : MonoBehaviour
{
    void OnCollisionEnter(Collision other)
    {
        PropCol(other);
    }
    void OnCollisionStay(Collision other)
    {
        PropCol(other);
    }

    void PropCol(Collision contact)
    {
        // Only the first contact is used to find the other body.
        Rigidbody body = contact.contacts[0].otherCollider.attachedRigidbody;
        if (body != null)
        {
            if (body.gameObject.tag == "Player")
            {
                // The collision impulse, over the body's mass, is taken off the player's velocity on
                // enter and on every step of contact.
                body.velocity -= contact.impulse / body.mass;
            }
        }
    }
}
