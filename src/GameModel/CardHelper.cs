/*
 * Holds the records that the protocol parsers fill for wins, winning patterns, score caps and
 * table hu-xi settlements, most with a Clear that resets them. TWinCard derives self-draw and its
 * winning cards from stored fields on every read. TWinPaiXing retires pattern groups by flag
 * instead of shrinking its array. TTableHuXi is a class shared by reference, and it can list the
 * seats not involved in a settlement and give an independent copy of itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ScripCardType;
using GameBase;

namespace GameModel
{
    #region TWinCard
    public struct TWinCard
    {
        //胡牌人
        public Int32 SeatIndex;
        //胡牌
        public TScripCardNo CardNo;
        //放炮人
        public Int32 FanPaoSeatIndex;
        /// <summary>
        /// Self-draw means the winner and the discarding seat are the same. Seat 2 winning off seat
        /// 2 is self-draw; winning off seat 0 is not.
        /// </summary>
        public bool IsZiMo
        {
            get { return SeatIndex == FanPaoSeatIndex; }
        }
        public THuType HuType;

        public void Clear()
        {
            SeatIndex = -1;
            CardNo = TScripCardNo.scBack;
            // -2 differs from the cleared SeatIndex of -1, so a cleared record never reports
            // IsZiMo.
            FanPaoSeatIndex = -2;
            HuType = THuType.htNormal;
        }

        /// <summary>
        /// Nothing is cached; CardHelper.HuTypeToCardList runs on every read with the current
        /// CardNo and HuType.
        /// </summary>
        public TScripCardNo[] WinCardNos
        {
            get
            {
                return CardHelper.HuTypeToCardList(CardNo, HuType);
            }
        }
    }
    #endregion
    #region TWinHuaYang
    public struct TWinHuaYang
    {
        public int WinSeatIndex;
        public THuaYang HuaYang;
        public void Clear()
        {
            WinSeatIndex = -1;
            HuaYang = THuaYang.hyNull;
        }
    }
    #endregion

    #region TSinglePaiXing
    public struct TSinglePaiXing
    {
        public TScripCardNo[] CardNos;
        public string CardTypeName;
        public int HuXiCount;

        public bool IsValid;

        /// <summary>
        /// Each card is prefixed with a space, so two cards give " a b". CardNos must not be null,
        /// or the foreach throws.
        /// </summary>
        public override string ToString()
        {
            var str = string.Empty;
            foreach (var n in CardNos)
            {
                str = string.Format("{0} {1}", str, n);
            }
            return str;
        }
    }

    #endregion


    #region TWinPaiXing
    public struct TWinPaiXing
    {
        public int HuXiTotalCount;
        public int TunCount;
        public TSinglePaiXing[] SinglePaiXing;

        public void Clear()
        {
            HuXiTotalCount = 0;
            TunCount = 0;
            SinglePaiXing = new TSinglePaiXing[0];
        }

        /// <summary>
        /// Only the first valid group whose cards match under SysImport.ArrayCompare is flagged
        /// invalid. The array length never changes, so a duplicate group needs a second call.
        /// </summary>
        public void RemoveSinglePaiXing(TScripCardNo[] cardNos)
        {
            for (int i = 0; i < SinglePaiXing.Length; i++)
            {
                if (SinglePaiXing[i].IsValid
                    && SysImport.ArrayCompare(SinglePaiXing[i].CardNos, cardNos))
                {
                    SinglePaiXing[i].IsValid = false;
                    break;
                }
            }
        }
    }
    #endregion TWinPaiXing

    #region TFenDing

    public struct TFenDing
    {
        public bool IsFenDing;
        public int TunCount;

        public void Clear()
        {
            IsFenDing = false;
            TunCount = 0;
        }
    }

    #endregion

    #region TTableHuXi
    public class TTableHuXi
    {
        /// <summary>
        /// 出炮胡牌的人
        /// </summary>
        public int[] FromSeatIndex;
        /// <summary>
        /// 自摸 胡牌人
        /// </summary>
        public int ToSeatIndex;
        public int HuXiCount;
        public int Money;
        public TTableHuXiType TableHuXiType;

        public bool IsValid;

        /// <summary>
        /// 获得未平账的索引，当是A放炮时，返回（BCD）
        /// </summary>
        /// <returns></returns>
        public int[] GetUnBalanceIndexs()
        {
			var list = new List<int>();
            // Seats run from 0 to minPlayerCount-1, leaving out the winner and every source seat.
            // With 4 players, ToSeatIndex 0 and FromSeatIndex [1], the result is [2, 3].
            for (int i = 0; i < TOnlineGameInfos.instance().minPlayerCount; i++)
            {
				if (i == ToSeatIndex || Array.IndexOf(FromSeatIndex, i) >= 0)
                    continue;
                list.Add(i);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 深copy
        /// </summary>
        /// <returns></returns>
        public TTableHuXi Clone()
        {
            TTableHuXi temp = new TTableHuXi();
            // A new array is allocated, so later edits to the copy's seat list do not reach this
            // instance.
            temp.FromSeatIndex = new int[this.FromSeatIndex.Length];
            Array.Copy(this.FromSeatIndex, temp.FromSeatIndex, this.FromSeatIndex.Length);
            temp.ToSeatIndex = this.ToSeatIndex;
            temp.HuXiCount = this.HuXiCount;
            temp.Money = this.Money;
            temp.TableHuXiType = this.TableHuXiType;
            this.IsValid = false;
            return temp;
        }
    }
    #endregion TTableHuXi
}
