using UnityEngine;
using System.Collections.Generic;

namespace GameBase
{
    namespace Avatar
    {
        public class CharacterElements : MonoBehaviour
        {
            public List<GameObject> m_Elements = new List<GameObject>();
            // Use this for initialization
            void Start()
            {
                
            }
            
            // Update is called once per frame
            void Update()
            {
                
            }
        }
    }
}
