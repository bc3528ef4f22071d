using UnityEngine;
using System.Collections.Generic;

namespace GameBase
{
    namespace Avatar
    {
        public class CharacterElementBones : MonoBehaviour
        {
            public List<string> m_Bones = new List<string>();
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
