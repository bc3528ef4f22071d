/*
 * Holds the text fields and operation button of the prop detail panel, plus the prop tied to it;
 * the adapters in PropViewAdapter fill these fields.
 */
using GameBase;
using Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Generic.Store
{
    public class PropDetailView : MonoBehaviour
    {
        public Text TextGift;
        public Text TextDesc;
        public Text TextGrade;
        public Text TextName;
        public Text TextMoney;
        public Text TextValidity;
        public Text TextOperation;
        public Button ButtonOperation;

        private TDressProp m_PropInfo;

        public TDressProp PropInfo { get { return m_PropInfo; } set { m_PropInfo = value; } }
    }
}
