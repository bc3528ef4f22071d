/*
 * Slides its GameObject horizontally to follow a target's x plus an offset whenever
 * ResolutionHelper reports a resolution change, but only outward past its starting position. Start
 * records that position and subscribes through ResolutionHelper.Current, so a ResolutionHelper
 * must already have run Awake.
 */
using UnityEngine;

public class AlignTarget : MonoBehaviour {
    public enum AlignDirection
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public Transform Target;

    public AlignTarget.AlignDirection m_AlignDirection;
    private Vector3 m_OriginalPos;
        
    public float m_Offset;

    /// <summary>
    /// Only Left and Right are handled. With an original x of 5 and an offset of 1, Left moves to x
    /// 3 when the target is at 2, but returns to the original position when the target is at 6,
    /// because 7 is not left of 5.
    /// </summary>
    public void OnResolutionChanged()
    {
        if (Target != null)
        {
            if (this.m_AlignDirection == AlignTarget.AlignDirection.Left)
            {
                float left = this.Target.position.x + this.m_Offset;
                if (left < this.m_OriginalPos.x)
                {
                    transform.position = new Vector3(left, transform.position.y, transform.position.z);
                }
                else
                {
                    transform.position = m_OriginalPos;
                }
            }
            else if (m_AlignDirection == AlignTarget.AlignDirection.Right)
            {
                float right = this.Target.position.x + this.m_Offset;
                if (right > this.m_OriginalPos.x)
                {
                    transform.position = new Vector3(right, transform.position.y, transform.position.z);
                }
                else
                {
                    transform.position = this.m_OriginalPos;
                }
            }
            
        }
    }
	// Use this for initialization
	void Start () {
        this.m_OriginalPos = this.transform.position;
        ResolutionHelper.Current.ResolutionChanged.AddListener(OnResolutionChanged);
	}

    /// <summary>
    /// Unsubscribes so the helper stops calling into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        ResolutionHelper.Current.ResolutionChanged.RemoveListener(OnResolutionChanged);
    }
}
