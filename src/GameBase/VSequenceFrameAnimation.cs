/*
 * Steps a frame index over time and reports each change to an ISequenceFrame delegate, with
 * optional looping. The index is elapsed time times frames per second, offset from the start index
 * and wrapped by the frame count. Each pass lasts m_TotalTimeS, and at the end of a pass the loop
 * counter decides whether to restart or finish. On finishing, the end index is reported with the
 * completion flag and the delegate is dropped. Invalid settings end the animation at once with a
 * -1 report.
 */
using UnityEngine;

using GameBase;

namespace GameBase
{
    public class VSequenceFrameAnimation : AnimationBase
    {
        private float m_TotalTimeS;

        private int m_StartIdx;

        private int m_EndIdx;

        private int m_FrameCount;

        private ISequenceFrame m_Delegate;

        private float m_ElapsedTimeS;

        /// <summary>
        /// Stays -1 until the first frame is reported, and is sent as the previous index in that
        /// first report.
        /// </summary>
        private int m_CurIdx = -1;

        private float m_IntervalS = 0.01f;

        /// <summary>
        /// Frames per second, 1/interval; it stays 0 for a non-positive interval, and the update
        /// guard then rejects the animation.
        /// </summary>
        private float m_Speed;

        private object m_CallbackData;

        /// <summary>
        /// -1 loops forever; any value up to 1 plays a single pass.
        /// </summary>
        private int m_LoopCount = 1;

        private int m_PlayedCount;

        /// <summary>
        /// Plays frames 0 to frameCount-1 once per pass, each pass lasting interval × frameCount.
        /// </summary>
        public VSequenceFrameAnimation(ISequenceFrame sequenceFrame, object callbackData, float intervalS, int frameCount, int loopCount = 1)
        {
            m_CallbackData = callbackData;
            m_Delegate = sequenceFrame;
            m_IntervalS = intervalS;

            if (m_IntervalS > 0.0f)
            {
                m_Speed = 1.0f / m_IntervalS;
            }

            m_TotalTimeS = m_IntervalS * frameCount;

            m_StartIdx = 0;
            m_EndIdx = frameCount - 1;
            m_FrameCount = frameCount;
            m_ElapsedTimeS = 0.0f;

            m_LoopCount = loopCount;
            m_PlayedCount = 0;
        }

        /// <summary>
        /// Explicit range and pass length; indices outside 0..frameCount-1 make the first update
        /// finish with a -1 report.
        /// </summary>
        public VSequenceFrameAnimation(ISequenceFrame sequenceFrame, object callbackData, float totalTimeS, float intervalS, int frameCount, int startIdx, int endIdx, int loopCount = 1)
        {
            m_CallbackData = callbackData;
            m_Delegate = sequenceFrame;
            m_IntervalS = intervalS;

            if(m_IntervalS > 0.0f)
            {
                m_Speed = 1.0f / m_IntervalS;
            }

            m_TotalTimeS = totalTimeS;

            m_StartIdx = startIdx;
            m_EndIdx = endIdx;
            m_FrameCount = frameCount;
            m_ElapsedTimeS = 0.0f;

            m_LoopCount = loopCount;
            m_PlayedCount = 0;
        }

        protected override void doRunAnimation()
        {
        }

        protected void updateFrameIdx(float elapsedTimeS, bool isCompletion)
        {
            // Nothing is reported at zero elapsed time, so the first report comes from an update
            // with a positive step.
            if (m_Delegate != null && elapsedTimeS > 0.0f)
            {
                int frameIdx = -1;

                if(isCompletion)
                {
                    frameIdx = m_EndIdx;
                }
                else
                {
                    if(m_CurIdx == -1)
                    {
                        frameIdx = m_StartIdx;
                    }
                    else
                    {
                        // Example: interval 0.1 s, start 3, frame count 5 and elapsed 0.25 s give
                        // idx 2 and frame (3+2)%5 = 0.
                        int idx = Mathf.FloorToInt(elapsedTimeS * m_Speed);
                        frameIdx = (m_StartIdx + idx) % m_FrameCount;
                    }
                }

                m_Delegate.didReceiveFrameChanged(m_CallbackData, frameIdx, m_CurIdx, isCompletion);
                m_CurIdx = frameIdx;
            }
        }

        protected override void doFastRunAnimation(bool started)
        {
            // A fast run reports the end index as completed, regardless of any loops left.
            m_ElapsedTimeS = m_TotalTimeS;
            updateFrameIdx(m_ElapsedTimeS, true);
            
            m_Delegate = null;
        }

        protected override bool doUpdateAnimation(float deltaTimeS, out float usedTimeS)
        {
            if(m_IntervalS > 0.0f && m_TotalTimeS > 0 && m_FrameCount > 0
                && m_StartIdx >= 0 && m_StartIdx < m_FrameCount
                && m_EndIdx >= 0 && m_EndIdx < m_FrameCount)
            {
                bool execOver = (m_ElapsedTimeS + deltaTimeS >= m_TotalTimeS);
                if (execOver)
                {
                    usedTimeS = m_TotalTimeS - m_ElapsedTimeS;

                    m_ElapsedTimeS = m_TotalTimeS;
                }
                else
                {
                    usedTimeS = deltaTimeS;

                    m_ElapsedTimeS += deltaTimeS;
                }

                if(execOver)
                {
                    m_PlayedCount ++;

                    // A restart rewinds elapsed time and returns false without a report for this
                    // step. m_CurIdx keeps its value, so the new pass resumes with computed
                    // indices instead of the start-index branch. With loopCount 3 the third pass
                    // finishes.
                    if(m_LoopCount == -1 || m_PlayedCount < m_LoopCount)
                    {
                        execOver = false;
                        m_ElapsedTimeS = 0.0f;

                        return false;
                    }
                }

                updateFrameIdx(m_ElapsedTimeS, execOver);

                if (execOver)
                {
                    m_Delegate = null;
                }

                return execOver;
            }

            // Bad settings end the animation at once: no time is used, the delegate gets -1 for
            // both indices with completion set, and it is then dropped.
            usedTimeS = 0.0f;

            if(m_Delegate != null)
            {
                m_Delegate.didReceiveFrameChanged(m_CallbackData, -1, -1, true);
            }

            m_Delegate = null;
            return true;
        }
    }
}
