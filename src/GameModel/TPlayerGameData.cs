/*
 * Holds per-seat player state: the hand as a list of card numbers, plus records set from server
 * messages (ti and wei hand cards, table huxi, win huayang, the bakuai flag and the money change).
 * The controller fills it in. Clear resets the flag, the huayang record and the hand, and leaves
 * the other properties untouched.
 */
using System.Collections.Generic;
using ScripCardType;

namespace GameModel
{
    public class TPlayerGameData
    {
        private TTableHuXi m_TableHuXi;
        private List<TScripCardNo> m_HandCardNos = new List<TScripCardNo>();

        public TPlayerGameData()
        {
        }

        public int ChangeMoney { get; set; }
        public THandTiCard HandTiCard { get; set; }
        public THandWeiCard HandWeiCard { get; set; }
        public TWinHuaYang WinHuaYang;
        public bool IsBaKuai;
        /// <summary>
        /// Returns m_TableHuXi.Clone() only when the record is valid; a missing or invalid record
        /// reads as null.
        /// </summary>
        public TTableHuXi TableHuXi
        {
            get
            {
                if (m_TableHuXi != null && m_TableHuXi.IsValid)
                {
                    return m_TableHuXi.Clone();
                }
                return null;
            }
            set
            {
                m_TableHuXi = value;
            }
        }
        public bool TableHuXiIsValid
        {
            get
            {
                return (m_TableHuXi != null ? m_TableHuXi.IsValid : false);
            }
        }

        public void ClearHandCard()
        {
            m_HandCardNos.Clear();
        }
        public void AddHandCardNos(TScripCardNo[] cardNos)
        {
            m_HandCardNos.AddRange(cardNos);
        }
        public void AddHandCardNo(TScripCardNo cardNo)
        {
            m_HandCardNos.Add(cardNo);
        }
        /// <summary>
        /// Returns the list itself, so changes made by callers alter this hand.
        /// </summary>
        public List<TScripCardNo> HandCardNos
        {
            get
            {
                return m_HandCardNos;
            }
        }

        public void Clear()
        {
            IsBaKuai = false;
            WinHuaYang.Clear();
            ClearHandCard();
        }
    }
}
