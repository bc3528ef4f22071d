/*
 * Fires a callback once after a delay, as one step of an AnimationBase timeline. m_DeltaTimeS
 * counts the remaining delay down through doUpdateAnimation. A delay of zero or less fires on run,
 * and a fast run fires at once.
 */
using UnityEngine;

using GameBase;

namespace GameBase
{
    public class VEventAnimation : AnimationBase
    {
        public delegate void TAnimationEventProc(TEventParamBase evt);

        private float m_DeltaTimeS;

        /// <summary>
        /// Guards against a second call, whether it comes through run, fast run or update; a null
        /// proc still marks the event as done.
        /// </summary>
        private bool m_Invoked;

        private TAnimationEventProc m_Proc;

        private TEventParamBase m_EventParams;

        public VEventAnimation(TAnimationEventProc proc, TEventParamBase evt, float deltaTimeS)
        {
            m_DeltaTimeS = deltaTimeS;

            m_Proc = proc;
            m_EventParams = evt;
        }

        private void tryInvoke()
        {
            if (!m_Invoked)
            {
                m_Invoked = true;

                if (m_Proc != null)
                {
                    m_Proc(m_EventParams);
                }
            }
        }

        protected override void doRunAnimation()
        {
            if (m_DeltaTimeS <= 0.0f)
            {
                tryInvoke();

                m_DeltaTimeS = 0.0f;
            }
        }

        protected override void doFastRunAnimation(bool started)
        {
            m_DeltaTimeS = 0.0f;
            tryInvoke();
        }

        protected override bool doUpdateAnimation(float deltaTimeS, out float usedTimeS)
        {
            // Consumes at most the remaining delay. With 0.5 s left, a 0.2 s step uses 0.2 and
            // leaves 0.3; a following 0.4 s step uses only 0.3, fires the callback and returns
            // true.
            if (deltaTimeS < m_DeltaTimeS)
            {
                usedTimeS = deltaTimeS;

                m_DeltaTimeS -= deltaTimeS;
            }
            else
            {
                usedTimeS = m_DeltaTimeS;

                m_DeltaTimeS = 0.0f;
            }

            if (m_DeltaTimeS <= 0.0f)
            {
                tryInvoke();
                return true;
            }

            return false;
        }
    }
}
