/*
 * Extends the base character with per-room, per-round state: ready flag, user state, amounts won
 * this round, remaining operating time, a pending grade and server delegate mode. Won amounts and
 * the pending grade stay apart from the base totals until correctInfo folds them in at round end.
 * assign carries these room-only fields along with the base data. TBindingReturnGoldInfo is a
 * small value passed on to the scene.
 */
using UnityEngine;

namespace GameBase
{
    public struct TBindingReturnGoldInfo
    {
        public long currentReturnGold;
        public string message;

        public void Clear()
        {
            currentReturnGold = 0;
            message = string.Empty;
        }
    }

    public class TGameRoomCharacter : TCharacterBase
    {
        public bool m_Ready = false;
        public TUserState m_State = TUserState.dtNormal;

        //Balance
        public long m_WonCoins = 0;
        public long m_WonChip = 0;

        public int m_RemainOperationTime;

        public TGrade m_UpgradeInfo;

        public bool m_IsInSvrDelegate = false;

        public TGameRoomCharacter()
        {

        }

        public override void assign(TCharacterBase src)
        {
            // Assigning null or the object itself does nothing.
            if (src != null && src != this)
            {
                TGameRoomCharacter newData = null;
                bool isSame = src is TGameRoomCharacter;
                if (isSame)
                {
                    newData = (TGameRoomCharacter)src;
                }
                else
                {
                    // For a plain base character, the room-only fields come from what deepCopy
                    // returns, taken before base.assign runs.
                    newData = (TGameRoomCharacter)deepCopy();
                }
                base.assign(src);

                // Runs after base.assign, so the room-only fields it sets are the final values.
                restoreInfo(newData);
            }
        }

        public override void reset()
        {
            base.reset();
            m_UpgradeInfo.reset();
            // Operating time starts at the configured time bank span, not at zero.
            m_RemainOperationTime = TOnlineGameInfos.instance().msTimeBankSpan;
            m_IsInSvrDelegate = false;
            m_WonChip = 0;
            m_WonCoins = 0;
            m_State = TUserState.dtNormal;
            m_Ready = false;
        }

        public override TCharacterBase deepCopy()
        {
            return this;
        }

        public virtual void correctInfo()
        {
            m_Coins += m_WonCoins;
            m_WonCoins = 0;

            m_Chip += m_WonChip;
            m_WonChip = 0;

            // The pending grade is adopted if it is higher, or the same grade with more exp.
            // Example: current 3/40 with pending 3/55 becomes 3/55; with pending 2/90 it stays
            // 3/40.
            if (upgrade)
            {
                m_Grade = m_UpgradeInfo;
            }
            else if (m_UpgradeInfo.grade == m_Grade.grade && m_UpgradeInfo.curExp > m_Grade.curExp)
            {
                m_Grade = m_UpgradeInfo;
            }

            m_RemainOperationTime = TOnlineGameInfos.instance().msTimeBankSpan;
            m_UpgradeInfo.reset();
            m_Ready = false;
            m_IsInSvrDelegate = false;
            m_State = TUserState.dtNormal;
        }

        //------------------- Private ------------------

        private void restoreInfo(TGameRoomCharacter newData)
        {

            m_UpgradeInfo = newData.m_UpgradeInfo;
            m_RemainOperationTime = newData.m_RemainOperationTime;
            m_IsInSvrDelegate = newData.m_IsInSvrDelegate;
            m_WonCoins = newData.m_WonCoins;
            m_WonChip = newData.m_WonChip;
            m_State = newData.m_State;
            m_Ready = newData.m_Ready;
        }

        public int grade
        {
            get
            {
                // Reports the higher of the pending and current grades, so an upgrade shows before
                // correctInfo applies it.
                if (m_UpgradeInfo.grade > m_Grade.grade)
                {
                    return m_UpgradeInfo.grade;
                }
                else
                {
                    return m_Grade.grade;
                }
            }
        }

        public void RefeshGrade()
        {
            // Unlike correctInfo, this adopts the pending grade with no check, even when it is
            // lower or reset.
            m_Grade = m_UpgradeInfo;
        }

        public bool upgrade
        {
            get
            {
                return m_UpgradeInfo.grade > m_Grade.grade;
            }
        }



    }

}
