/*
 * Curves map elapsed seconds to a Vector3 for timed property animation. Each subclass fixes its
 * source, destination and total time in its constructor. getCurFrameValue takes the time since the
 * start rather than per-frame progress, so any moment can be sampled without the curve tracking
 * state of its own. Most curves snap to the destination once elapsed time reaches the total.
 * AccelerationCurve has no such end and keeps evaluating its motion formula.
 */
using UnityEngine;

namespace GameBase
{
    /// <summary>
    /// Base for all curves; the three values are set by subclass constructors and exposed
    /// read-only, so a curve is fixed once built.
    /// </summary>
    public abstract class IAnimationCurve
    {
        protected float m_TotalTimeS = 0.0f;
        public float totalTimeS { get { return m_TotalTimeS; } }

        protected Vector3 m_SrcVal = Vector3.zero;
        public Vector3 srcVal { get { return m_SrcVal; } }

        protected Vector3 m_DestVal = Vector3.zero;
        public Vector3 destVal { get { return m_DestVal; } }

        protected IAnimationCurve()
        {
        }

        /// <summary>
        /// Receives time since the start, not per-frame progress, and must return a value for any
        /// elapsed time, including times past the end.
        /// </summary>
        public abstract Vector3 getCurFrameValue(float elapsedTimes, float deltaTimeS);
    }

    public class LinearAnimationCurve : IAnimationCurve
    {
        /// <summary>
        /// Cached 1/total so sampling multiplies instead of divides; it stays 0 when the total is
        /// not positive, and any non-negative elapsed time then takes the destination branch
        /// anyway.
        /// </summary>
        protected float m_ReciprocalTotalTimeS;

        public LinearAnimationCurve(Vector3 srcVal, Vector3 destVal, float totalTimeS)
        {
            m_SrcVal = srcVal;
            m_DestVal = destVal;

            m_TotalTimeS = totalTimeS;

            if (m_TotalTimeS > 0)
            {
                m_ReciprocalTotalTimeS = 1.0f / m_TotalTimeS;
            }
        }

        /// <summary>
        /// Scalar overload: each scalar is spread over all three axes, e.g. 2 becomes (2,2,2), so a
        /// uniform value such as scale can be animated.
        /// </summary>
        public LinearAnimationCurve(float srcVal, float destVal, float totalTimeS)
        {
			m_SrcVal = srcVal * Vector3.one;
			m_DestVal = destVal * Vector3.one;

            m_TotalTimeS = totalTimeS;

            if(m_TotalTimeS > 0)
            {
                m_ReciprocalTotalTimeS = 1.0f / m_TotalTimeS;
            }
        }

        public override Vector3 getCurFrameValue(float elapsedTimes, float deltaTimeS)
        {
            Vector3 curVal = Vector3.zero;

            // Elapsed time at or past the total returns the exact destination instead of a lerped
            // value.
            if(elapsedTimes >= m_TotalTimeS)
            {
                curVal = m_DestVal;
            }
            else
            {
                // Vector3.Lerp clamps its factor to [0,1]; with src 0, dest 10, total 2 and
                // elapsed 0.5 the factor is 0.25 and the value 2.5.
                curVal = Vector3.Lerp(m_SrcVal, m_DestVal, elapsedTimes * m_ReciprocalTotalTimeS);
            }

            return curVal;
        }
    }

    public class PingPongAnimationCurve : IAnimationCurve
    {
        /// <summary>
        /// Despite the name this holds one-way sweeps per second: pingPongCount divided by the
        /// total time.
        /// </summary>
        protected float m_TimePerCount;

        public PingPongAnimationCurve(Vector3 srcVal, Vector3 destVal, float totalTimeS, float pingPongCount)
        {
            m_SrcVal = srcVal;
            m_DestVal = destVal;

            m_TotalTimeS = totalTimeS;

            if (m_TotalTimeS > 0)
            {
                m_TimePerCount = pingPongCount / m_TotalTimeS;
            }
        }

        public override Vector3 getCurFrameValue(float elapsedTimes, float deltaTimeS)
        {
            Vector3 curVal = Vector3.zero;

            if (elapsedTimes >= m_TotalTimeS)
            {
                curVal = m_DestVal;
            }
            else
            {
                // Example: total 2 s and count 4 give a rate of 2; at elapsed 0.75 the input is
                // 1.5, which PingPong folds back to 0.5, halfway between source and destination.
                // Once elapsed reaches the total the destination is returned whatever the phase.
                float lerpTimes = Mathf.PingPong(elapsedTimes * m_TimePerCount, 1.0f);
                curVal = Vector3.Lerp(m_SrcVal, m_DestVal, lerpTimes);
            }

            return curVal;
        }
    }

    public class SlerpAnimationCurve : IAnimationCurve
    {
        protected float m_ReciprocalTotalTimeS;

        /// <summary>
        /// Pivot of the arc; source and destination are taken relative to it.
        /// </summary>
        protected Vector3 m_CenterPos = Vector3.zero;

        public SlerpAnimationCurve(Vector3 srcVal, Vector3 destVal, Vector3 centerPos, float totalTimeS)
        {
            m_SrcVal = srcVal;
            m_DestVal = destVal;

            m_CenterPos = centerPos;

            m_TotalTimeS = totalTimeS;

            if (m_TotalTimeS > 0)
            {
                m_ReciprocalTotalTimeS = 1.0f / m_TotalTimeS;
            }
        }

        public override Vector3 getCurFrameValue(float elapsedTimes, float deltaTimeS)
        {
            Vector3 curVal = Vector3.zero;

            if(elapsedTimes >= m_TotalTimeS)
            {
                curVal = m_DestVal;
            }
            else
            {
                Vector3 curSrcVal = m_SrcVal - m_CenterPos;   
                Vector3 curDestVal = m_DestVal - m_CenterPos;

                // Vector3.Slerp rotates the direction and interpolates the length of the two
                // offsets, so the point sweeps an arc around the center instead of a straight
                // line; adding the center back returns to world space.
                curVal = Vector3.Slerp(curSrcVal, curDestVal, elapsedTimes * m_ReciprocalTotalTimeS);

                curVal += m_CenterPos;
            }

            return curVal;
        }
    }

    public class SpecifiedDestFreeFallCurve : IAnimationCurve
    {
        private Vector3 m_SrcPos;
        private Vector3 m_Acc;
        private Vector3 m_DestPos;

        public SpecifiedDestFreeFallCurve(Vector3 srcPos, Vector3 destPos, float totalTimeS)
        {
            m_SrcPos = srcPos;
            m_DestPos = destPos;

            // Acceleration is chosen so that, starting from rest, the value lands exactly on
            // destPos at totalTimeS: from d = ½·a·t², a = 2·d/t². Example: src 0, dest 10, total 2
            // gives a = 5, so the value is 2.5 at 1 s and 10 at 2 s.
            float timesRec = 1.0f / totalTimeS;

            float doubleRtimes = 2 * timesRec * timesRec;

            m_Acc.x = ( destPos.x - srcPos.x ) * doubleRtimes;
            m_Acc.y = ( destPos.y - srcPos.y) * doubleRtimes;
            m_Acc.z = (destPos.z - srcPos.z) * doubleRtimes;

            m_TotalTimeS = totalTimeS;
        }

        private float getCurVal(float srcVal, float srcSpeedVal, float accVal, float elapsedTimes, float sqrElapsedTimes)
        {
            float curVal = srcVal + srcSpeedVal * elapsedTimes + 0.5f * accVal * sqrElapsedTimes;

            return curVal;
        }

        public override Vector3 getCurFrameValue(float elapsedTimes, float deltaTimeS)
        {
            Vector3 curVal = Vector3.zero;

            if(elapsedTimes >= m_TotalTimeS)
            {
                curVal = m_DestPos;
            }
            else
            {
                float sqrElapsedTimes = elapsedTimes * elapsedTimes;
                // Initial speed is zero on every axis, so motion starts at rest and speeds up
                // toward the destination.
                curVal.x = getCurVal(m_SrcPos.x, 0.0f, m_Acc.x, elapsedTimes, sqrElapsedTimes);
                curVal.y = getCurVal(m_SrcPos.y, 0.0f , m_Acc.y, elapsedTimes, sqrElapsedTimes);
                curVal.z = getCurVal(m_SrcPos.z, 0.0f, m_Acc.z, elapsedTimes, sqrElapsedTimes);
            }

            return curVal;
        }
    }
    

    /// <summary>
    /// Plain kinematics, position = src + speed·t + ½·acc·t², with destVal left at its zero
    /// default.
    /// </summary>
    public class AccelerationCurve : IAnimationCurve
    {
        private Vector3 m_SrcPos;
        private Vector3 m_SrcSpeed;
        private Vector3 m_Acc;

        public AccelerationCurve(Vector3 srcPos, Vector3 srcSpeed, Vector3 acc, float totalTimeS)
        {
            m_SrcPos = srcPos;
            m_SrcSpeed = srcSpeed;
            m_Acc = acc;

            m_TotalTimeS = totalTimeS;
        }

        private float getCurVal(float srcVal, float srcSpeedVal, float accVal, float elapsedTimes, float sqrElapsedTimes)
        {
            float curVal = srcVal + srcSpeedVal * elapsedTimes + 0.5f * accVal * sqrElapsedTimes;

            return curVal;
        }

        public override Vector3 getCurFrameValue(float elapsedTimes, float deltaTimeS)
        {
            Vector3 curVal = Vector3.zero;

            // There is no clamp at totalTimeS here, so the formula runs for any elapsed time.
            // Example on one axis: src 0, speed 2, acc −4 gives 0.5 at t = 0.5 and 0 again at t =
            // 1.
            float sqrElapsedTimes = elapsedTimes * elapsedTimes;
            curVal.x = getCurVal(m_SrcPos.x, m_SrcSpeed.x, m_Acc.x, elapsedTimes, sqrElapsedTimes);
            curVal.y = getCurVal(m_SrcPos.y, m_SrcSpeed.y, m_Acc.y, elapsedTimes, sqrElapsedTimes);
            curVal.z = getCurVal(m_SrcPos.z, m_SrcSpeed.z, m_Acc.z, elapsedTimes, sqrElapsedTimes);

            return curVal;
        }
    }
}
