// Stand-in of the Unity engine (4.6): the Unity-4 quick accessors `.animation` and `.renderer` of
// GameObject and Component (GetComponent of that type, as Unity 4 does).
namespace UnityEngine
{
    public partial class GameObject
    {
        public Animation animation { get { return GetComponent<Animation>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public partial class Component
    {
        public Animation animation { get { return gameObject != null ? gameObject.GetComponent<Animation>() : null; } }

        public Renderer renderer { get { return gameObject != null ? gameObject.GetComponent<Renderer>() : null; } }
    }
}
