/*
 * Relays Unity mouse callbacks on the chest's collider to two UnityEvents that ChestScene
 * subscribes to. OnMouseUpAsButton fires only when the press and the release land on the same
 * collider.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Chest
{
    public class BaoXiang : MonoBehaviour
    {
        public UnityEvent OnClickEvent = new UnityEvent();
        public UnityEvent OnMouseEnterEven = new UnityEvent();


        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnMouseEnter()
        {
            if (null != OnMouseEnterEven)
                OnMouseEnterEven.Invoke();
        }

        void OnMouseUpAsButton()
        {
            if (null != OnClickEvent)
                OnClickEvent.Invoke();
        }
    }
}
