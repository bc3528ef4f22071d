/*
 * Builds the player-facing store texts: constant templates with numbered placeholders, often with
 * Unity rich-text color tags, plus static helpers that fill them. Some helpers pass amounts
 * through GameMsgBase.FormatMoney, others print them raw, and two divide by 10,000 first. Items on
 * sale get their validity from SysImport.millisecondCeilToDay. Owned items get theirs from
 * DateTime.Now plus the remaining milliseconds, so those strings follow the local clock. Price
 * lines for a TDressProp pick a caption from the prop's store type, expiry and equip status, then
 * append the cost.
 */
using System;
using GameBase;

namespace Generic.Store
{
    public class StoreMessages
    {
        // <summary>
        // 充值银行
        // </summary>
        public const string Recharge_Remain_Gold = "我的金币：{0}";
        public const string Recharge_Remain_Chips = "我的悟性:{0}";

        public const string Recharge_Props_Valid_Date = "限时 : {0}天";
        public const string Recharge_Props_Price = "价格 : {0}万金币";
        public const string Recharge_Props_Exchange_Chip = "赠送 : {0}万悟性";
        public const string Recharge_Props_Flag = "—";

        /// <summary>
        /// The slots are price, item name and bonus, in that order, so formatBuyPropsQuery reorders
        /// its arguments to match.
        /// </summary>
        public const string Recharge_Buy_Props_Query = "您将支付<color=\"#FFFF00\">{0}</color>金币购买<color=\"#00FF00\">{1}</color>道具，同时赠送您<color=\"#00FF00\">{2}</color>悟性。";

        public const string Recharge_Purchasing = "正在支付您的订单，请稍候...";
        public const string Recharge_Verifying = "正在验证您的订单，请稍候...";
        public const string Recharge_Start = "正在处理您的订单，请稍候...";
        public const string Recharge_Refresh_Products = "正在刷新商品列表，请稍候...";

        public const string Recharge_Reverify_Receipt = "您购买的<color=\"#00FF00\">\"{0}\"</color>商品订单可能由于网络原因验证超时，点击\"确定\"尝试重新验证该订单。";
        public const string Recharge_Reverify_Hint = "<color=\"#FFFF00\">多次验证未能成功时，点击\"取消\"，稍后点击该商品或重进商店，系统将自动完成您的订单。</color>";
        public const string Recharge_Buy_Hint = "<color=\"#FFFF00\">注意:新道具将自动装饰您的牌桌,旧道具会消失.</color>";

        public const string Recharge_Button_Hint = "“五彩筹”和“悟性”已经统一，您可以前往官网“道具商城”购买或兑换道具。";

        public const string PurchaseExceedsLimits = "对不起，您已超出购买金额限制，请改天购买...";
        public const string NoPurchaseRight = "对不起，您没有购买权限！";
        public const string ProductsRequestFailed = "查询商品信息失败，请重试...";
        public const string PurchaseFailed = "购买失败，请重试...";
        public const string InvalidProductIdentifer = "无效的商品信息，请重试...";

        /// <summary>
        /// The two $-prefixed templates take a raw number, while the formattedPrice pair take a
        /// string that already carries its own currency text.
        /// </summary>
        public const string Dress_Store_Recharge_Price = "价格: <color=yellow>${0}</color>";
        public const string Dress_Store_Recharge_Price_Info = "<color=yellow>${0}</color>";
        public const string Dress_Store_Recharge_formattedPrice_Info = "<color=yellow>{0}</color>";
        public const string Dress_Store_Recharge_formattedPrice = "价格: <color=yellow>{0}</color>";
        public const string Dress_Store_Recharge_Chips = "{0}";
        public const string Dress_Store_Recharge_Preferential_Chips = "+{0}";
        /// <summary>
        /// The base amount goes on the first line and the bonus, in yellow with a + prefix, on the
        /// second.
        /// </summary>
        public const string Dress_Store_Recharge_All_Chips = "{0}\n<color=yellow>+{1}</color>";
        public const string Dress_Store_Selected_Grade = "{0}级";
        public const string Dress_Store_Sale_Limit_Grade = "需要等级:{0}级";
        public const string Dress_Store_Sale_Valid_Time = "有效期:{0}天";
        /// <summary>
        /// Filled with the year, month and day of an absolute expiry date, not a day count.
        /// </summary>
        public const string Dress_Store_Purchased_Valid_Time = "{0}年{1}月{2}日过期";
        public const string Dress_Store_Purchased_Infinity_Time = "永不过期";

        public const string Dress_Store_Buy_Query = "<color=\"#00FF00\">\"{0}\"</color>将花费您<color=\"#FFFF00\">{1}</color>悟性，确定需要购买？";
        public const string Dress_Store_Buy_Hint = "<color=\"#FFFF00\">注意：购买后新服装自动装备，旧服装会消失。</color>";

        public const string Dress_Store_Insufficient_Chips = "您的悟性不足<color=\"#FFFF00\">{0}</color>，无法购买。";
        public const string Dress_Store_Insufficient_Gold = "您的金币不足<color=\"#FFFF00\">{0}</color>，无法购买。";
        public const string Dress_Store_Insufficient_Level = "您的等级不足<color=\"#FFFF00\">{0}</color>级，无法购买。";

        public const string csPropTotalMoney = "累积悟性：{0}";
        public const string csProgress = "{0}/{1}";
        public const string csLifeTime = "有效期：{0}";
        public const string csPropUpgradeCost = "升级该道具将消耗{0}, 确定升级吗？";
        public const string csPropResurrectionCost = "复活该道具将消耗{0}, 确定复活吗？";
        public const string csPropPurchaseCost = "购买该道具将消耗{0}, 确定购买吗？";
        public const string csPropEquipQuery = "确定更换服装为<color=\"#00FF00\">\"{0}\"</color>吗？";

        public const string csPropLevel = "{0}级";
        public const string csPropDefaultDesc = "没有任何附加效果。";
        public const string csPropTextPurchase = "购 买";
        public const string csPropTextDressUp = "换 装";
        public const string csPropTextRenewals = "续 费";

        public const string csPropPurchasePrice = "售价：";
        public const string csPropRenewalsPrice = "续费：";
        public const string csPropDressUpPrice = "换装：";

        public const string csPropRewardMoney = "赠送：{0}悟性";
        public const string csPropResetHint = "切换倍场后，您的道具在“<color=red>{0}</color>”中累积的牌局将被清零。不过到高倍场可以赢得更多悟性哦！确定切换吗？";
        /// <summary>
        /// The float is formatted with current-culture defaults, so 6f gives $6 and 0.99f gives
        /// $0.99 inside the yellow tag.
        /// </summary>
        public static string formatStoreRechargePrice(float price)
        {
            return string.Format(Dress_Store_Recharge_Price, price);
        }

        /// <summary>
        /// A single amount formatted by GameMsgBase.FormatMoney, with no color markup.
        /// </summary>
        public static string formatStoreRechargeChips(long chips)
        {
            return string.Format(Dress_Store_Recharge_Chips, GameMsgBase.FormatMoney(chips));
        }

        /// <summary>
        /// Both amounts go through GameMsgBase.FormatMoney, and the bonus line is printed even when
        /// it is zero, unlike formatStoreRechargePreferentialChips.
        /// </summary>
        public static string formatStoreRechargeChips(long chips, long preferential)
        {
            return string.Format(Dress_Store_Recharge_All_Chips,
                GameMsgBase.FormatMoney(chips), GameMsgBase.FormatMoney(preferential));
        }

        public static string formatStoreRechargePreferentialChips(long preferential)
        {
            // A zero or negative bonus yields an empty string rather than +0, so the label can
            // simply show nothing.
            if (preferential > 0)
            {
                return string.Format(Dress_Store_Recharge_Preferential_Chips, GameMsgBase.FormatMoney(preferential));
            }
            else
            {
                return string.Empty;
            }
        }

        public static string formatSelectedDressGrade(int limitGrade)
        {
            return string.Format(StoreMessages.Dress_Store_Selected_Grade, limitGrade);
        }

        public static string formatSaledDressLimitGrade(int limitGrade)
        {

            return string.Format(StoreMessages.Dress_Store_Sale_Limit_Grade, limitGrade);
        }

        /// <summary>
        /// Adds the remaining milliseconds to the local current time and prints that calendar date,
        /// rounded up to the next day, so the result shifts with the device clock and time zone.
        /// </summary>
        private static string formatPurchasedDressValidDay(long msRemainTime)
        {
            DateTime curTime = DateTime.Now;
            DateTime expireTime = curTime.AddMilliseconds(msRemainTime);

            if (expireTime.TimeOfDay.TotalSeconds > 0)
            {
                expireTime = expireTime.AddDays(1);
            }
            return string.Format(StoreMessages.Dress_Store_Purchased_Valid_Time,
                expireTime.Year, expireTime.Month, expireTime.Day);
        }

        /// <summary>
        /// Items still on sale show a whole day count taken from SysImport.millisecondCeilToDay.
        /// </summary>
        private static string formatSaledDressValidDay(long validMillisecond)
        {
            int day = SysImport.millisecondCeilToDay(validMillisecond);
            return string.Format(StoreMessages.Dress_Store_Sale_Valid_Time, day);
        }

        public static string formatBuyQuery(string name, long price)
        {
            return string.Format(StoreMessages.Dress_Store_Buy_Query, name, price);
        }

        public static string formatPurchaseDressChipsInsufficient(long price)
        {
            return string.Format(StoreMessages.Dress_Store_Insufficient_Chips, price);
        }

        public static string formatPurchaseDressGoldInsufficient(long price)
        {
            return string.Format(StoreMessages.Dress_Store_Insufficient_Gold, price);
        }

        public static string formatPurchaseDressLevelInsufficient(int level)
        {
            return string.Format(StoreMessages.Dress_Store_Insufficient_Level, level);
        }

        /// <summary>
        /// Template slot {0} is the price and {1} the name, so price goes first: ("X", 500, 20)
        /// reads as paying 500 for X with 20 given as a bonus.
        /// </summary>
        public static string formatBuyPropsQuery(string name, long price, long exchangeChip)
        {
            return string.Format(StoreMessages.Recharge_Buy_Props_Query, price, name, exchangeChip);
        }

        /// <summary>
        /// Unlike the chip helpers, gold is printed as a raw number without
        /// GameMsgBase.FormatMoney.
        /// </summary>
        public static string formatRechargeRemainGold(long gold)
        {
            return string.Format(StoreMessages.Recharge_Remain_Gold, gold);
        }

        public static string formatRechargeRemainChips(long chips)
        {
            return string.Format(StoreMessages.Recharge_Remain_Chips, chips);
        }

        /// <summary>
        /// Integer division by 10,000 drops the remainder: 125000 shows as 12, and anything under
        /// 10000 shows as 0.
        /// </summary>
        public static string formatPropsPrice(long price)
        {
            return string.Format(StoreMessages.Recharge_Props_Price, price / 10000);
        }

        /// <summary>
        /// Uses the same scaling as formatPropsPrice, so 35000 becomes 3.
        /// </summary>
        public static string formatPropsExchangeChip(long exchangeChip)
        {
            return string.Format(StoreMessages.Recharge_Props_Exchange_Chip, exchangeChip / 10000);
        }

        /// <summary>
        /// Uses the same day conversion as formatSaledDressValidDay but fills the recharge
        /// template.
        /// </summary>
        public static string formatPropsValidDate(long validMillisecond)
        {
            int day = SysImport.millisecondCeilToDay(validMillisecond);
            return string.Format(StoreMessages.Recharge_Props_Valid_Date, day);
        }

        /// <summary>
        /// A plain current/limit pair: (3, 10) gives 3/10.
        /// </summary>
        public static string formatPropProgress(long curQiJu, long qiJuLimit)
        {
            return String.Format(StoreMessages.csProgress, curQiJu, qiJuLimit);
        }

        /// <summary>
        /// Treats msTime as a duration by adding it to a fixed date and printing only the time of
        /// day. 3,725,000 ms gives 01:02:05, but whole days are dropped, so 90,000,000 ms (25 h)
        /// gives 01:00:00.
        /// </summary>
        public static string formatEffectiveTime(long msTime)
        {
            DateTime date1 = new DateTime(1900, 1, 1);

            DateTime date2 = date1.AddMilliseconds(msTime);

            return date2.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Prints the absolute expiry date as yyyy-MM-dd, taken from the local current time plus
        /// the remaining milliseconds.
        /// </summary>
        public static string formatPropLifeTime(long msRemainTime)
        {
            DateTime curTime = DateTime.Now;
            DateTime expireTime = curTime.AddMilliseconds(msRemainTime);

            return String.Format(StoreMessages.csLifeTime, expireTime.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// Puts the money amount first, then the gold amount joined by +, each through
        /// GameMsgBase.FormatMoney with its unit label. A non-positive part is left out, and if
        /// both are non-positive the result is empty, so callers print the caption alone.
        /// </summary>
        private static string formatPropPrice(long money, long gold)
        {
            string s = string.Empty;
            if (money > 0)
            {
                s = GameMsgBase.FormatMoney(money) + "悟性";
            }
            if (gold > 0)
            {
                String sGold = GameMsgBase.FormatMoney(gold) + "金币";
                if (!string.IsNullOrEmpty(s))
                {
                    s += ("+" + sGold);
                }
                else
                    s = sGold;
            }
            return s;
        }

        // <summary>
        // 购买商品需要样式为，如果同时消耗金币和悟性
        //    则样式显示为金币和悟性，否则只显示单一币值
        // </summary>
        private static string getCostString(int money, int gold)
        {
            // Gold comes first, then the joiner only when both amounts are positive, then money:
            // (20, 500) gives 500 gold, joiner, 20 money. Both zero gives an empty string, and the
            // numbers use plain ToString without FormatMoney.
            string s = String.Empty;
            if (gold > 0)
            {
                s = s + gold.ToString() + "金币";
            }

            if (gold > 0 && money > 0)
            {
                s += "和";
            }

            if (money > 0)
            {
                s = s + money.ToString() + "悟性";
            }

            return s;
        }

        // <summary>
        // 格式化购买某商品，需要消耗的币值文本
        // </summary>
        public static string formatPropUpgradeCost(int money, int gold)
        {
            // The three cost helpers share getCostString and differ only in their template; each
            // takes money first and gold second.
            return string.Format(StoreMessages.csPropUpgradeCost, getCostString(money, gold));
        }

        public static string formatPropResurrectionCost(int money, int gold)
        {
            return string.Format(StoreMessages.csPropResurrectionCost, getCostString(money, gold));
        }

        public static string formatPropPurchaseCost(int money, int gold)
        {
            return string.Format(StoreMessages.csPropPurchaseCost, getCostString(money, gold));
        }

        public static string formatPropEquipQuery(string name)
        {
            return String.Format(StoreMessages.csPropEquipQuery, name);
        }

        public static string formatPropLevel(int level)
        {
            // Fills Dress_Store_Selected_Grade, so it gives the same text as
            // formatSelectedDressGrade.
            return String.Format(StoreMessages.Dress_Store_Selected_Grade, level);
        }

        public static string formatPropRewardMoney(long money)
        {
            return String.Format(StoreMessages.csPropRewardMoney, GameMsgBase.FormatMoney(money));
        }

        public static string formatPropValidDay(bool purchased, long life)
        {
            string s = string.Empty;
            if (purchased)
            {
                // For owned items a negative life marks a permanent item, while zero or more is a
                // remaining time that becomes an expiry date.
                if (life < 0)
                {
                    // 永久
                    s = StoreMessages.Dress_Store_Purchased_Infinity_Time;
                }
                else
                {
                    s = formatPurchasedDressValidDay(life);
                }
            }
            else
            {
                // Items not yet purchased show their sale duration in days instead.
                s = formatSaledDressValidDay(life);
            }
            return s;
        }

        private static string getPropPurchaseCaption(TDressProp prop)
        {
            // Only player-owned props change caption. Expired ones get the renewal caption and
            // unexpired unequipped ones the dress-up caption. Every other case, including
            // props not owned and equipped props, gets the purchase caption.
            if (prop.storeType == TStoreCategory.stPlayerProp)
            {
                if (prop.isExpired)
                {
                    return csPropRenewalsPrice;
                }
                else if (prop.status == TOwnStatus.psUnequipped)
                {
                    return csPropDressUpPrice;
                }
            }
            return csPropPurchasePrice;
        }

        public static string formatPropPurchasePrice(TDressProp prop, long money, long gold)
        {
            // The caption comes from the prop's state and the cost text from formatPropPrice.
            return getPropPurchaseCaption(prop) + formatPropPrice(money, gold); ;
        }

        /// <summary>
        /// These fixed-caption variants serve callers that already know which action applies.
        /// </summary>
        public static string formatPropPurchasePrice(long money, long gold)
        {
            return csPropPurchasePrice + formatPropPrice(money, gold); ;
        }

        public static string formatPropRenewalsPrice(long money, long gold)
        {
            return csPropRenewalsPrice + formatPropPrice(money, gold); ;
        }

        public static string formatPropResetHint(string serverId)
        {
            // The server id appears in red inside the reset warning.
            return String.Format(csPropResetHint, serverId);
        }
    }
}
