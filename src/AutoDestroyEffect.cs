/*
 * Destroys its object once the assigned Animation's clip length has passed, counting from Start.
 * m_Animation and its clip must be set by then.
 */
using UnityEngine;

/// <summary>
/// 自动销毁
/// </summary>
public class AutoDestroyEffect : MonoBehaviour
{
    /// <summary>
    /// 特效动画
    /// </summary>
    public Animation m_Animation;

    float m_RemainSec;
    void Start()
    {
        m_RemainSec = m_Animation.clip.length;
    }

    void Update()
    {
        m_RemainSec -= Time.deltaTime;
        if (m_RemainSec <= 0)
            Destroy(gameObject);
    }

    public float animationLength
    {
        get
        {
            return m_Animation.clip.length;
        }
    }
}
