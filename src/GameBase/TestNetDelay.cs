/*
 * Adds up elapsed milliseconds and calls a callback once when a warning limit is reached and once
 * when an overtime limit is reached. reset starts the count over and lets both callbacks fire
 * again.
 */
namespace GameBase
{
    public class TestNetDelay
    {
        public enum TDelayState
        {
            dsWarning,
            dsOverTime
        }
        public delegate void TDelayProc(TDelayState ds);

        private long m_MsMaxWarningTime;
        private long m_MsMaxOverTime;
        private long m_ElapsedTime;
        private bool m_WarningFlag;
        private bool m_OverTimeFlag;

        private TDelayProc m_DelayProc;

        public TestNetDelay()
        {

        }

        public void setDelayInfos(long msWarningTime, long msOverTime, TDelayProc delayProc)
        {
            m_MsMaxWarningTime = msWarningTime;
            m_MsMaxOverTime = msOverTime;
            m_DelayProc = delayProc;
            reset();
        }

        public void update(long msElapsed)
        {
            m_ElapsedTime += msElapsed;
            // Example: warning 3000, overtime 5000, steps of 2000. The warning fires at 4000 and
            // overtime at 6000. A single step past both fires the warning first.
            if (m_ElapsedTime >= m_MsMaxWarningTime && !m_WarningFlag)
            {
                m_WarningFlag = true;
                if (m_DelayProc != null)
                {
                    m_DelayProc(TDelayState.dsWarning);
                }
            }
            if (m_ElapsedTime >= m_MsMaxOverTime && !m_OverTimeFlag)
            {
                m_OverTimeFlag = true;
                if (m_DelayProc != null)
                {
                    m_DelayProc(TDelayState.dsOverTime);
                }
            }
        }

        public void reset()
        {
            m_WarningFlag = false;
            m_OverTimeFlag = false;
            m_ElapsedTime = 0;
        }
    }
}
