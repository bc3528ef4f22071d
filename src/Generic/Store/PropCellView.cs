/*
 * Holds the texts and flag objects of one prop cell. Clear blanks the name, money and level texts
 * and hides every flag except DressNormalFlag, which it shows, and also hides the level text's
 * object. PropViewAdapter.UpdatePropCellInfo fills these same fields for a prop.
 */
using Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Generic.Store
{
    public class PropCellView : MonoBehaviour
    {
        public Text TextName;
        public Text TextMoney;
        public GameObject GiftFlag;
        public GameObject DressPropFlag;
        public GameObject DressNormalFlag;
        public GameObject EquipmentFlag;
        public GameObject OwnerFlag;
        public GameObject DeadFlag;
        public Text TextLevel;

        public void Clear()
        {
            this.TextName.text = string.Empty;
            this.TextMoney.text = string.Empty;
            this.TextLevel.text = string.Empty;
            GiftFlag.SetActive(false);
            DressPropFlag.SetActive(false);
            DressNormalFlag.SetActive(true);
            this.OwnerFlag.SetActive(false);
            this.DeadFlag.SetActive(false);
            this.EquipmentFlag.SetActive(false);
            TextLevel.gameObject.SetActive(false);
        }
    }
}
