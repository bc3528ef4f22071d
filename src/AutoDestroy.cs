/*
 * Destroys its object once IdleTime seconds have passed. The countdown copies IdleTime in Awake,
 * so later changes to IdleTime alter only Length.
 */
using UnityEngine;

/// <summary>
/// 自动删除
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    /// <summary>
    /// 超时后删除自身
    /// </summary>
    public float IdleTime = 1.0f;
    private float m_Remaining;

    void Awake()
    {
        m_Remaining = IdleTime;
    }

    void Update()
    {
        m_Remaining -= Time.deltaTime;
        if (m_Remaining <= 0)
            Destroy(gameObject);
    }

    public float Length { get { return IdleTime; } }
}
