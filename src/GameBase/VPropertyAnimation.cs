/*
 * Drives a property along an IAnimationCurve: each update advances elapsed time, samples the curve
 * at it and hands the value to the delegate. The delegate is dropped at the end, so no updates
 * follow completion.
 */
using UnityEngine;

using GameBase;

namespace GameBase
{
    public class VPropertyAnimation : AnimationBase
    {
        private float m_ElapsedTimeS;

        private object m_CallbackData;

        private string m_ClipName = string.Empty;

        private IAnimationCurve m_Curve;

        private IPropertyAnimationDelegate m_Delegate;

        /// <summary>
        /// curve must not be null because it is read on every update and fast run; a null delegate
        /// only skips the property updates.
        /// </summary>
        public VPropertyAnimation(IAnimationCurve curve, IPropertyAnimationDelegate propertyDelegate, object callbackData, string clipName)
        {
            m_Curve = curve;
            m_Delegate = propertyDelegate;
            m_CallbackData = callbackData;
            m_ClipName = clipName;
        }

        private void updateProperty(float deltaTimeS)
        {
            if (m_Delegate != null)
            {
                Vector3 curval = m_Curve.getCurFrameValue(m_ElapsedTimeS, deltaTimeS);
                m_Delegate.updateProperty(curval, m_CallbackData, m_Delegate, m_ClipName);
            }
        }

        protected override void doRunAnimation()
        {
        }

        protected override void doFastRunAnimation(bool started)
        {
            // Jumps straight to the end, so the delegate receives the curve's final value once.
            m_ElapsedTimeS = m_Curve.totalTimeS;
            updateProperty(m_ElapsedTimeS);

            m_Delegate = null;
        }

        protected override bool doUpdateAnimation(float deltaTimeS, out float usedTimeS)
        {
            // Elapsed time is clamped to the curve length, and usedTimeS reports only the part of
            // the step that was needed. With total 1, elapsed 0.9 and a 0.3 step, usedTimeS is 0.1
            // and the curve returns its end value.
            bool execOver = (m_ElapsedTimeS + deltaTimeS) >= m_Curve.totalTimeS;
            if (execOver)
            {
                usedTimeS = m_Curve.totalTimeS - m_ElapsedTimeS;

                m_ElapsedTimeS = m_Curve.totalTimeS;
            }
            else
            {
                usedTimeS = deltaTimeS;

                m_ElapsedTimeS += deltaTimeS;
            }

            // The time actually used, not the full step, is passed to the curve as its deltaTimeS.
            updateProperty(usedTimeS);

            if (execOver)
            {
                m_Delegate = null;
            }

            return execOver;
        }
    }
}
