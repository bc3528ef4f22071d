// Stand-in of the Unity engine (4.6): Rigidbody, Collision, ForceMode (Space is in Core/Transform.cs). No physics simulation:
// a Rigidbody keeps its velocity and adds forces to it (nothing moves the object).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2,
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            float dt = Time.deltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (dt / Math.Max(mass, 1e-6f)); break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / Math.Max(mass, 1e-6f); break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        public void AddForce(float x, float y, float z)
        {
            AddForce(new Vector3(x, y, z));
        }
    }

    /// <summary>Collision details passed to OnCollisionEnter (never raised: there is no simulation).</summary>
    public class Collision
    {
        public Collision(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
        public Rigidbody rigidbody { get { return gameObject != null ? gameObject.GetComponent<Rigidbody>() : null; } }
        public Vector3 relativeVelocity { get; set; }
    }
}
