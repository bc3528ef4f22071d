/*
 * Seat character for this game that adds WinFan, ChangeMoney and a list of held card numbers to
 * the base room character. assign, reset and correctInfo keep these fields in step with the base
 * copying and resetting. addCards and delCards edit the list that remainCardCount reports.
 */
using GameBase;
using ScripCardType;
using System.Collections.Generic;
namespace GameBase
{
    public class TRoomCharacter : TGameRoomCharacter
    {
        public int WinFan;
        public int ChangeMoney;
        public List<TScripCardNo> m_RemainCards = new List<TScripCardNo>();

        public TRoomCharacter()
        {

        }

        public override void assign(TCharacterBase src)
        {
            TRoomCharacter roomChr = null;
            // Assigning null or the object itself does nothing.
            if (src != null && src != this)
            {
                // From another TRoomCharacter, the room fields are taken from src. From any other
                // character, this object's own room fields are snapshotted first, so they are
                // written back unchanged after base.assign.
                if (src is TRoomCharacter)
                {
                    roomChr = (TRoomCharacter)src;
                }
                else
                {
                    roomChr = new TRoomCharacter();
                    roomChr.restoreInfo(this);
                }
                base.assign(src);
                restoreInfo(roomChr);
            }
        }

        public override TCharacterBase deepCopy()
        {
            return this;
        }

        private void ClearInfo()
        {
            m_RemainCards.Clear();
        }

        public override void reset()
        {
            base.reset();
            ClearInfo();
        }

        public override void correctInfo()
        {
            base.correctInfo();
            ClearInfo();
        }

        private void restoreInfo(TRoomCharacter landlordChr)
        {
            WinFan = landlordChr.WinFan;
            ChangeMoney = landlordChr.ChangeMoney;
            m_RemainCards.Clear();
            m_RemainCards.AddRange(landlordChr.m_RemainCards);
        }

        public bool addCards(TScripCardNo[] cards)
        {
            if (cards == null)
            {
                return false;
            }
            foreach (TScripCardNo card in cards)
            {
                m_RemainCards.Add(card);
            }
            // Returns false for null or an empty array. A non-empty array is added in full and
            // returns true.
            return cards.Length > 0;
        }

        public int delCards(TScripCardNo[] cards)
        {
            int delCount = 0;
            if (cards != null)
            {
                foreach (TScripCardNo card in cards)
                {
                    int index = m_RemainCards.IndexOf(card);
                    // A card not held by face value removes one scBack instead. So [A, scBack,
                    // scBack] minus [A, B] removes A and one back and returns 2. A card with
                    // neither match is skipped.
                    if (index == -1)
                    {
                        // 找不到明牌时删除一张牌背
                        index = m_RemainCards.IndexOf(TScripCardNo.scBack);
                    }
                    if (index != -1)
                    {
                        m_RemainCards.RemoveAt(index);
                        ++delCount;
                    }
                }
            }
            return delCount;
        }

        public TScripCardNo[] remainCards
        {
            get
            {
                // Returns a new array, so changing it leaves the held cards untouched.
                TScripCardNo[] cards = new TScripCardNo[m_RemainCards.Count];
                m_RemainCards.CopyTo(cards);
                return cards;
            }
        }

        public TScripCardNo[] cloneCardBacks
        {
            get
            {
                if (m_RemainCards != null)
                {
                    // Keeps only the count: every element is left at default(TScripCardNo).
                    return new TScripCardNo[m_RemainCards.Count];
                }
                return null;
            }
        }

        public void clearCards()
        {
            m_RemainCards.Clear();
        }

        public int remainCardCount
        {
            get
            {
                return m_RemainCards.Count;
            }
        }
    }
}
