/*
 * Formats prop data into cell and detail views and decides purchase wording and affordability,
 * with the behaviour picked by the prop's store type. The base adapter fills name, description,
 * gift text and cell flags, and checks chips then gold against the price. Three subclasses
 * override it for dress items, props the player owns and props on sale. PropViewAdapterManager
 * holds one instance of each, dispatches by storeType, and is reached through a lazily created
 * static Instance.
 */
using GameBase;

namespace Generic.Store
{
    public class PropViewAdapter
    {
        /// <summary>
        /// The gift text and its parent object show only for a positive reward; zero or less clears
        /// the text and hides the parent.
        /// </summary>
        public virtual void UpdatePropDetailInfo(PropDetailView detailView, TDressProp propInfo)
        {
            detailView.TextName.text = propInfo.name;
            detailView.TextDesc.text = propInfo.desc;
            detailView.TextGift.text = propInfo.rewardMoney <= 0 ? string.Empty :

                StoreMessages.formatPropRewardMoney(propInfo.rewardMoney);
            var giftView = detailView.TextGift.transform.parent;
            giftView.gameObject.SetActive(propInfo.rewardMoney > 0);
        }
        /// <summary>
        /// Chips are checked before gold, so when both fall short the hint names the chip amount;
        /// an equal balance passes, e.g. 100 chips against a price of 100.
        /// </summary>
        public virtual bool CanPurchase(TCharacterBase referencePlayerInfo, TDressProp propInfo, out string hint)
        {
            hint = string.Empty;
            if (referencePlayerInfo.m_Chip < propInfo.price.money)
            {
                hint = StoreMessages.formatPurchaseDressChipsInsufficient(propInfo.price.money);
                return false;
            }
            if (referencePlayerInfo.m_Gold < propInfo.price.coin)
            {
                hint = StoreMessages.formatPurchaseDressGoldInsufficient(propInfo.price.coin);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The base gives no extra hint; only NormalDressViewAdapter returns one.
        /// </summary>
        public virtual string GetPurchaseHint(TDressProp propInfo)
        {
            return string.Empty;
        }

        public virtual string GetPurchaseQuery(TDressProp propInfo)
        {
            var price = propInfo.price;
            return StoreMessages.formatPropPurchaseCost(price.money, propInfo.price.coin);
        }

        /// <summary>
        /// Dress-store props show the normal dress flag and hide the level; other store types show
        /// the prop flag and level. Owned, equipped and expired flags apply only to player props,
        /// so an expired equipped player prop shows both EquipmentFlag and DeadFlag.
        /// </summary>
        public virtual void UpdatePropCellInfo(PropCellView cellView, TDressProp prop)
        {
            cellView.GiftFlag.SetActive(prop.rewardMoney > 0);
            cellView.TextName.text = prop.name;
            cellView.TextMoney.text = StoreMessages.formatPropPurchasePrice(prop.salePrice.money, prop.salePrice.coin);
            cellView.TextLevel.text = prop.level.ToString();
            cellView.DressPropFlag.SetActive(prop.storeType != TStoreCategory.stDress);
            cellView.DressNormalFlag.SetActive(prop.storeType == TStoreCategory.stDress);
            cellView.OwnerFlag.SetActive(prop.storeType == TStoreCategory.stPlayerProp && prop.status == TOwnStatus.psUnequipped);
            cellView.EquipmentFlag.SetActive(prop.storeType == TStoreCategory.stPlayerProp && prop.status == TOwnStatus.psEquipped);
            cellView.DeadFlag.SetActive(prop.storeType == TStoreCategory.stPlayerProp && prop.isExpired);
            cellView.TextLevel.gameObject.SetActive(prop.storeType != TStoreCategory.stDress);
        }
    }

    /// <summary>
    /// For props the player owns: an expired prop shows its renewal price with the button hidden
    /// only for psUnkown status; otherwise no price is shown and the button appears only while
    /// unequipped.
    /// </summary>
    public class PlayerPropViewAdapter : PropViewAdapter
    {
        public override void UpdatePropDetailInfo(PropDetailView detailView, TDressProp propInfo)
        {
            base.UpdatePropDetailInfo(detailView, propInfo);
            detailView.TextValidity.text = StoreMessages.formatPropValidDay(true, propInfo.life);
            detailView.TextGrade.text = StoreMessages.formatPropLevel(propInfo.level);
            if (propInfo.isExpired)
            {
                detailView.TextMoney.text = StoreMessages.formatPropRenewalsPrice(propInfo.price.money, propInfo.price.coin);
                detailView.TextOperation.text = "续 费";
                detailView.ButtonOperation.gameObject.SetActive(propInfo.status != TOwnStatus.psUnkown);
            }
            else
            {
                detailView.TextMoney.text = string.Empty;
                detailView.TextOperation.text = "换 装";
                detailView.ButtonOperation.gameObject.SetActive(propInfo.status == TOwnStatus.psUnequipped);
            }
        }

        /// <summary>
        /// Expired props ask about the resurrection cost, others ask to equip by name.
        /// </summary>
        public override string GetPurchaseQuery(TDressProp propInfo)
        {
            if (propInfo.isExpired)
            {
                var price = propInfo.price;
                return StoreMessages.formatPropResurrectionCost(price.money, propInfo.price.coin);
            }
            return StoreMessages.formatPropEquipQuery(propInfo.name);
        }
    }

    /// <summary>
    /// For props on sale the operation button is always shown, with the buy label and the list
    /// price.
    /// </summary>
    public class SalePropViewAdapter : PropViewAdapter
    {
        public override void UpdatePropDetailInfo(PropDetailView detailView, TDressProp propInfo)
        {
            base.UpdatePropDetailInfo(detailView, propInfo);
            detailView.ButtonOperation.gameObject.SetActive(true);
            detailView.TextValidity.text = StoreMessages.formatPropValidDay(false, propInfo.life);
            detailView.TextGrade.text = StoreMessages.formatPropLevel(propInfo.level);
            detailView.TextMoney.text = StoreMessages.formatPropPurchasePrice(
                propInfo, propInfo.price.money, propInfo.price.coin);
            detailView.TextOperation.text = "购 买";
        }
    }

    /// <summary>
    /// For dress items, status decides: psUnkown is the buy case, unequipped offers equipping, and
    /// equipped hides the button.
    /// </summary>
    public class NormalDressViewAdapter : PropViewAdapter
    {
        /// <summary>
        /// Every status except unequipped gets the warning text, equipped and psUnkown included.
        /// </summary>
        public override string GetPurchaseHint(TDressProp propInfo)
        {
            if (propInfo.status == TOwnStatus.psUnequipped)
                return string.Empty;
            return "<color=\"#FFFF00\">注意：购买后新服装自动装备，旧服装会消失。</color>";
        }

        public override string GetPurchaseQuery(TDressProp propInfo)
        {
            if (propInfo.status == TOwnStatus.psUnequipped)
                return StoreMessages.formatPropEquipQuery(propInfo.name);

            var price = propInfo.price;
            return StoreMessages.formatPropPurchaseCost(price.money, propInfo.price.coin);
        }

        /// <summary>
        /// An unequipped item passes with no cost check. Otherwise chips are checked, then player
        /// grade against the prop level; gold is not checked here, unlike the base.
        /// </summary>
        public override bool CanPurchase(TCharacterBase referencePlayerInfo, TDressProp propInfo, out string hint)
        {
            hint = string.Empty;
            if (propInfo.status == TOwnStatus.psUnequipped)
                return true;
            if (referencePlayerInfo.m_Chip < propInfo.price.money)
            {
                hint = StoreMessages.formatPurchaseDressChipsInsufficient(propInfo.price.money);
                return false;
            }
            if (referencePlayerInfo.m_Grade.grade < propInfo.level)
            {
                hint = StoreMessages.formatPurchaseDressLevelInsufficient(propInfo.level);
                return false;
            }
            return true;
        }

        public override void UpdatePropDetailInfo(PropDetailView detailView, TDressProp propInfo)
        {
            base.UpdatePropDetailInfo(detailView, propInfo);
            detailView.TextValidity.text = StoreMessages.formatPropValidDay(
                propInfo.status != TOwnStatus.psUnkown, propInfo.life);
            detailView.TextGrade.text = StoreMessages.formatSaledDressLimitGrade(propInfo.level);
            // A price is shown only for psUnkown status with a non-zero money or coin price; a
            // price of 0 and 0 leaves the money text empty.
            if (propInfo.status == TOwnStatus.psUnkown)
            {
                if (propInfo.price.money > 0 || propInfo.price.coin > 0)
                {
                    detailView.TextMoney.text = StoreMessages.formatPropPurchasePrice(
                        propInfo, propInfo.price.money, propInfo.price.coin);
                }
                else
                    detailView.TextMoney.text = string.Empty;
            }
            else
                detailView.TextMoney.text = string.Empty;
            // For equipped status the label is left as it was, but the button is hidden below.
            if (propInfo.status == TOwnStatus.psUnkown)
                detailView.TextOperation.text = "购 买";
            else if (propInfo.status == TOwnStatus.psUnequipped)
                detailView.TextOperation.text = "换 装";
            detailView.ButtonOperation.gameObject.SetActive(propInfo.status != TOwnStatus.psEquipped);
        }
    }

    public class PropViewAdapterManager
    {
        NormalDressViewAdapter dressAdapter = new NormalDressViewAdapter();
        PlayerPropViewAdapter playerPropAdapter = new PlayerPropViewAdapter();
        SalePropViewAdapter salePropAdapter = new SalePropViewAdapter();

        /// <summary>
        /// Created on the first read of Instance.
        /// </summary>
        static PropViewAdapterManager g_Instance;

        /// <summary>
        /// Maps stDress, stPlayerProp and stProp to their adapters; any other store type matches no
        /// case and gives null.
        /// </summary>
        private PropViewAdapter getAdapter(TDressProp propInfo)
        {
            PropViewAdapter adapter = null;
            switch (propInfo.storeType)
            {
                case TStoreCategory.stDress:
                    adapter = dressAdapter;
                    break;
                case TStoreCategory.stPlayerProp:
                    adapter = playerPropAdapter;
                    break;
                case TStoreCategory.stProp:
                    adapter = salePropAdapter;
                    break;
            }
            return adapter;
        }

        /// <summary>
        /// Each public method below hands the prop to the adapter getAdapter picks for its store
        /// type.
        /// </summary>
        public string GetPurchaseQuery(TDressProp propInfo)
        {
            return getAdapter(propInfo).GetPurchaseQuery(propInfo);
        }

        public string GetPurchaseHint(TDressProp propInfo)
        {
            return getAdapter(propInfo).GetPurchaseHint(propInfo);
        }

        public bool CanPurchase(TCharacterBase referencePlayerInfo, TDressProp propInfo, out string hint)
        {
            return getAdapter(propInfo).CanPurchase(referencePlayerInfo, propInfo, out hint);
        }

        public void UpdatePropDetailInfo(PropDetailView detailView, TDressProp propInfo)
        {
            getAdapter(propInfo).UpdatePropDetailInfo(detailView, propInfo);
        }
        
        public void UpdatePropCellInfo(PropCellView cellView, TDressProp prop)
        {
            getAdapter(prop).UpdatePropCellInfo(cellView, prop);
        }

        public static PropViewAdapterManager Instance
        {
            get
            {
                if (g_Instance == null)
                    g_Instance = new PropViewAdapterManager();
                return g_Instance;
            }
        }
    }    
}
