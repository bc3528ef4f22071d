/*
 * Attaches a product identifier string to a game object, empty by default.
 */
using UnityEngine;

namespace Generic.Store
{
    public class ProductResource : MonoBehaviour
    {
        public string Identifer = string.Empty;
    }
}
