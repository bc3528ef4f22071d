using GameBase;
using UnityEngine;

/// <summary>
/// Moves a thrown card from source to destination. x and z are interpolated linearly over the total
/// time. y follows a ballistic curve with the initial vertical speed and gravity until it reaches
/// the destination height. After that, m_AccCompletion stays set, and later frames take y from the
/// linear interpolation.
/// </summary>
public class ThrowCardsCurve : IAnimationCurve
{
    private Vector3 m_SrcPos;

    private Vector3 m_DestPos;

    private float m_SrcSpeedY;

    private float m_Gravity;

    private float m_ReciprocalTotalTimeS;

    private bool m_AccCompletion;

    public ThrowCardsCurve(Vector3 srcPos, Vector3 destPos, float srcSpeedY, float gravity, float totalTimeS)
    {
        this.m_SrcPos = srcPos;
        this.m_DestPos = destPos;
        this.m_Gravity = gravity;
        this.m_SrcSpeedY = srcSpeedY;
        this.m_TotalTimeS = totalTimeS;
        // If totalTimeS is 0, the reciprocal is infinite, but getCurFrameValue returns the
        // destination for any non-negative elapsed time before it is used.
        this.m_ReciprocalTotalTimeS = 1.0f / this.m_TotalTimeS;
    }

    public override Vector3 getCurFrameValue(float elapsedTimes, float deltaTimeS)
    {
        if (elapsedTimes >= m_TotalTimeS)
        {
            return m_DestPos;
        }

        Vector3 retVal = Vector3.Lerp(m_SrcPos, m_DestPos, elapsedTimes * m_ReciprocalTotalTimeS);

        if (!m_AccCompletion)
        {
            // Example: source y 0, speed 4, gravity −10, t 0.2 gives 0.8 − 0.2 = 0.6.
            retVal.y = m_SrcPos.y + m_SrcSpeedY * elapsedTimes + 0.5f * m_Gravity * elapsedTimes * elapsedTimes;

            if (retVal.y <= m_DestPos.y)
            {
                // The flag stays set, so this and later frames skip the ballistic formula; from
                // the next frame on, y comes from the interpolation.
                m_AccCompletion = true;

                retVal.y = m_DestPos.y;
            }
        }

        return retVal;
    }
}
