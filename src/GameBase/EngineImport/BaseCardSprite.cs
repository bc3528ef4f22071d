/*
 * Shows one playing card as a child object built from a prefab chosen by the card number, and
 * moves that child to an offset when it is selected. Setting a new card number rebuilds the child
 * at once. Selection changes are only flagged and get applied in the next Update. The operable
 * flag decides whether the child carries a BoxCollider, both when the child is built and when the
 * flag is toggled later.
 */
using UnityEngine;
using ChinesePokerAI;

namespace GameBase.EngineImport
{
    public class BaseCardSprite : MonoBehaviour {

        protected const string MoveAnimationName = "CardMove";
        public GameObject[] cardPrefabs = null;
        public Vector3 m_SelectedLocalOffset = Vector3.zero;
        public Material m_Mat = null;

        protected bool m_IsSelected = false;
        protected TCardNo m_CardNo;
        /// <summary>
        /// Starts true so the first Update builds the card even if cardNo was never assigned.
        /// </summary>
        protected bool m_CardNoChanged = true;
        protected bool m_SelectedStateChanged = false;
        protected bool m_IsCanOperation = true;

        protected GameObject m_CardObj = null;
        

        protected virtual void resetCardNo()
        {
            if (m_CardObj != null)
            {
                // The old child is destroyed before the index check, so an out-of-range card
                // number leaves the sprite showing no card.
                Object.Destroy(m_CardObj);
                m_CardObj = null;
            }

                        // The enum value is used directly as the prefab index; for example, a
                        // value of 5 picks cardPrefabs[5].
                        int cardPrefabIndex = (int)m_CardNo;            
            if(0<= cardPrefabIndex && cardPrefabIndex< cardPrefabs.Length)
            {
                m_CardObj = Object.Instantiate(cardPrefabs[cardPrefabIndex], transform.position, transform.rotation) as GameObject;
                MeshRenderer meshRender = m_CardObj.GetComponent<MeshRenderer>();
                if (meshRender != null)
                {
                    meshRender.receiveShadows = false;
                }
                // updateCardMat works on m_CardObj, so it must come after the Instantiate.
                updateCardMat();
                m_CardObj.transform.parent = transform;
                m_CardObj.transform.localScale = Vector3.one;
                m_CardObj.transform.localEulerAngles = new Vector3(0, 180, 0);
                if (m_IsCanOperation)
                {
                    m_CardObj.AddComponent(typeof(BoxCollider));
                }
                
                // Reapplies the stored selection state to the freshly built child.
                updateSelectedChanged();
            }
           
        }

        protected virtual void updateSelectedChanged()
        {
            if (m_CardObj != null)
            {
                if (m_IsSelected)
                {
                    // Selected cards sit at m_SelectedLocalOffset relative to this object, and
                    // unselected ones return to its origin.
                    m_CardObj.transform.localPosition = m_SelectedLocalOffset;
                }
                else
                {
                    m_CardObj.transform.localPosition = Vector3.zero;
                }
            }
            
        }

        
        void Start()
        {

        }

        void Update()
        {
            // Work flagged by the property setters is done here, at most once per frame for each
            // flag.
            if (m_CardNoChanged)
            {
                m_CardNoChanged = false;
                resetCardNo();
            }

            if (m_SelectedStateChanged)
            {
                m_SelectedStateChanged = false;
                updateSelectedChanged();
            }
        }

        public bool isSelected 
        {
            get{return m_IsSelected;}
            set
            {
                // Only a real change raises the flag, so setting the same value twice does no
                // work.
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    m_SelectedStateChanged = true;
                }
            }
        }

        public bool isCanOperation
        {
            get{return m_IsCanOperation;}
            set
            {
                if (m_IsCanOperation != value)
                {
                    m_IsCanOperation = value;
                    // If no child is built yet, only the flag is stored, and resetCardNo reads it
                    // when it builds the child.
                    if (m_CardObj != null)
                    {
                        BoxCollider collider = m_CardObj.GetComponent(typeof(BoxCollider)) as BoxCollider;
                        if (m_IsCanOperation)
                        {
                            if (collider == null)
                            {
                                m_CardObj.AddComponent(typeof(BoxCollider));
                            }
                        }
                        else
                        {
                            if (collider != null)
                            {
                                Object.Destroy(collider);
                            }
                        }
                    }
                }
            }
        }

        public void updateCardMat()
        {
            if (m_CardObj != null)
            {
                // The prefab's material is replaced only when m_Mat is set, but the layer is
                // copied either way, so the child shares this object's layer.
                if (m_Mat != null)
                {
                    m_CardObj.renderer.material = m_Mat;
                }
                m_CardObj.layer = gameObject.layer;
            }
        }

        public TCardNo cardNo
        {
            get { return m_CardNo; }
            set 
            {
                // Also rebuilds when no child exists, so assigning the same number again retries a
                // build that produced nothing.
                if (m_CardNo != value || m_CardObj == null)
                {
                    m_CardNo = value;
                    m_CardNoChanged = false;
                    // Both flags are cleared because resetCardNo builds the child and applies the
                    // selection immediately.
                    m_SelectedStateChanged = false;
                    resetCardNo();
                }
            }
        }
    }
}
