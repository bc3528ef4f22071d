/*
 * On Start, copies this object's world scale into the local scale of each listed particle object,
 * so the effects match the size of their holder.
 */
using UnityEngine;

namespace GameBase
{
    namespace Avatar
    {
        public class SeletectedEffects : MonoBehaviour
        {
            public GameObject[] m_Particles;

            // Use this for initialization
            void Start()
            {
                if (m_Particles != null)
                {
                    foreach (GameObject item in m_Particles)
                    {
                        item.transform.localScale = transform.lossyScale;
                    }
                }
            }

            // Update is called once per frame
            void Update()
            {

            }
        }
    }
}
