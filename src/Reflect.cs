/*
 * Pushes the rigidbody away from its first contact with an object named "stadium", scaled by its
 * current speed.
 */
using UnityEngine;

public class Reflect : MonoBehaviour {
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name == "stadium")
        {
            ContactPoint contact = collision.contacts[0];
            GetComponent<Rigidbody>().AddForce((transform.position - contact.point) * GetComponent<Rigidbody>().velocity.magnitude, ForceMode.Impulse);

        }
    }
}
