/*
 * Shows one recharge product in a cell. SetInfo replaces any earlier product model with a fresh
 * instance of the prefab under ProductParent, shifts it so its mesh bounds centre sits at the
 * parent's height, and fills the name, price and money texts. Clear destroys the model and blanks
 * the texts and promotion flag.
 */
using Generic;
using GameBase;
using UnityEngine;
using UnityEngine.UI;

namespace Generic.Store
{
    public class RechargeCellView : MonoBehaviour
    {
        public Text TextName;
        public Text TextPrice;
        public Text TextMoney;
        public Transform ProductParent;
        public Transform SelectedParent;
        public GameObject PreferentialFlag;

        private GameObject m_ProductObject;

        public void Clear()
        {
            GameBase.EngineImport.UnityImport.freeAndNil(ref m_ProductObject);
            this.TextPrice.text = string.Empty;
            this.TextMoney.text = string.Empty;
            this.TextName.text = string.Empty;
            PreferentialFlag.SetActive(false);
        }

        public void SetInfo(TProduct info, GameObject productPrefab)
        {
            GameBase.EngineImport.UnityImport.freeAndNil(ref m_ProductObject);
            m_ProductObject = Instantiate(productPrefab, ProductParent.position, ProductParent.rotation) as GameObject;
            m_ProductObject.transform.SetParent(ProductParent);
            m_ProductObject.transform.localScale = Vector3.one;
            // Only the vertical gap between the parent and the model's bounds centre is applied;
            // e.g. parent y 0 and centre y 0.4 move the model down 0.4.
            Vector3 commodityPosition = m_ProductObject.renderer.bounds.center;
            Vector3 delta = ProductParent.position - commodityPosition;
            delta.x = delta.z = 0f;
            Vector3 nextPosition = ProductParent.position + delta;
            m_ProductObject.transform.position = nextPosition;
            PreferentialFlag.SetActive(info.promotionsType != TPromotionsType.ptNone);

            TextName.text = info.name;
            // A formatted price from the product is preferred; without one the raw price is shown
            // after a dollar sign.
            if (string.IsNullOrEmpty(info.formattedPrice))
                TextPrice.text = string.Format("<color=yellow>${0}</color>", info.price);
            else
                TextPrice.text = string.Format("<color=yellow>{0}</color>", info.formattedPrice);

            // A positive promotion amount uses the recharge format with that bonus; zero or less
            // shows info.wx alone, formatted as money.
            if (info.promotionsMoney <= 0)
                TextMoney.text = GameMsgBase.FormatMoney(info.wx);
            else
                TextMoney.text = StoreMessages.formatStoreRechargeChips(info.wx, info.promotionsMoney);
        }
    }
}
