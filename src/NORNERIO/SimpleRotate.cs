/*
 * Turns its object every frame by Speed degrees per second about each axis.
 */
using UnityEngine;

namespace NORNERIO
{
    public class SimpleRotate : MonoBehaviour
    {
        public Vector3 Speed;

        void Update()
        {
            transform.Rotate(Speed * Time.deltaTime);
        }
    }
}
