/*
 * Turns a Transform each frame. While on, it spins around an axis at a fixed rate; while off, it
 * steps its local Euler angles back to a stored orientation. Each on/off switch restarts a delay
 * during which update does nothing. init sets the rates and resets to off.
 */
using UnityEngine;

namespace NgDataType
{
    /*
     * 模型的自动旋转：开启后(延迟一段时间)绕轴匀速旋转；
     * 关闭后以回转速度转回到原始角度(如服饰每次旋转后恢复正面)。
     * */
    public class AutoRotation
    {
        private float m_SpeedY = 0f;            // 自动旋转的角速度(度/秒)
        private float m_ReverseSpeedY = 0f;     // 恢复原始角度的角速度(度/秒)
        private Vector3 m_Axis = Vector3.up;    // 旋转轴
        private Vector3 m_SrcEulerAngles = Vector3.zero; // 原始角度(本地)
        private float m_DelayTimeS = 0f;        // 开关改变后延迟生效的时间
        /// <summary>
        /// Seconds left of the current delay; reset zeroes it so motion resumes at once.
        /// </summary>
        private float m_RemainDelayS = 0f;
        private bool m_IsAutoRotation = false;

        public void init(float speedY, float reverseSpeedY, Vector3 axis, Vector3 srcEulerAngles, float delayTimeS)
        {
            m_SpeedY = speedY;
            m_ReverseSpeedY = reverseSpeedY;
            m_Axis = axis;
            m_SrcEulerAngles = srcEulerAngles;
            m_DelayTimeS = delayTimeS;
            reset();
        }

        public void reset()
        {
            m_IsAutoRotation = false;
            m_RemainDelayS = 0f;
        }

        public bool isAutoRotation
        {
            get { return m_IsAutoRotation; }
            set
            {
                if (m_IsAutoRotation != value)
                {
                    m_IsAutoRotation = value;
                    // Only a real change restarts the delay, so setting the same value again does
                    // not postpone motion.
                    m_RemainDelayS = m_DelayTimeS;
                }
            }
        }

        public void update(float deltaTimeS, Transform target)
        {
            if (target == null)
            {
                return;
            }
            if (m_RemainDelayS > 0f)
            {
                // The frame that crosses zero still does nothing. A 0.5 s delay at 0.2 s frames
                // leaves 0.3, 0.1, then -0.1, so motion starts on the fourth frame.
                m_RemainDelayS -= deltaTimeS;
                return;
            }

            if (m_IsAutoRotation)
            {
                target.Rotate(m_Axis, m_SpeedY * deltaTimeS);
            }
            else
            {
                // 转回原始角度
                Vector3 curAngles = target.localEulerAngles;
                // DeltaAngle gives the shortest signed difference per axis, so from 350 to 10
                // degrees it is +20, not -340.
                Vector3 delta = new Vector3(Mathf.DeltaAngle(curAngles.x, m_SrcEulerAngles.x),
                                            Mathf.DeltaAngle(curAngles.y, m_SrcEulerAngles.y),
                                            Mathf.DeltaAngle(curAngles.z, m_SrcEulerAngles.z));
                float step = m_ReverseSpeedY * deltaTimeS;
                // Within one step it snaps to the source angles instead of overshooting. At 90
                // degrees per second and 0.1 s frames, one step is 9 degrees.
                if (delta.magnitude <= step)
                {
                    if (delta != Vector3.zero)
                    {
                        target.localEulerAngles = m_SrcEulerAngles;
                    }
                }
                else
                {
                    target.localEulerAngles = curAngles + delta.normalized * step;
                }
            }
        }
    }
}
