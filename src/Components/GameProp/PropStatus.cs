/*
 * Shows an item status by copying the sprite at that status's enum index from Images onto this
 * object's Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Components.GameProp
{
    public class PropStatus : MonoBehaviour
    {
        public Image[] Images;

        private void Start()
        {
        }

        private void Update()
        {
        }

        public void SetStatus(TEquipedStatus status)
        {
            GetComponent<Image>().sprite = Images[(int)status].sprite;
        }
    }
}
