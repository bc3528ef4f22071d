/*
 * Moves a rigidbody sideways by the horizontal input axis, applying an instant, mass-independent
 * velocity change toward Speed times the axis value.
 */
using UnityEngine;

public class GA_ExampleController : MonoBehaviour
{

    public float Speed = 1f;
    public float MaxVelocityChange = 10.0f;

    void Update()
    {
        Vector3 targetVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
        targetVelocity *= Speed;

        // Apply a force that attempts to reach our target velocity
        Vector3 velocity = GetComponent<Rigidbody>().velocity;
        Vector3 velocityChange = (targetVelocity - velocity);
        // Caps the correction per frame: a target of 1 against a current -20 asks for +21, which
        // is clamped to +10.
        velocityChange.x = Mathf.Clamp(velocityChange.x, -MaxVelocityChange, MaxVelocityChange);
        velocityChange.y = 0;
        velocityChange.z = 0;


        GetComponent<Rigidbody>().AddForce(velocityChange, ForceMode.VelocityChange);
    }
}
