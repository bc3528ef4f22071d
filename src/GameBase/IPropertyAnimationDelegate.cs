/*
 * One callback takes the current value, caller data, sender and clip name.
 */
using UnityEngine;

namespace GameBase
{
    // 属性动画的回调：每帧把曲线的当前值交给属性的持有者
    public interface IPropertyAnimationDelegate
    {
        void updateProperty(Vector3 value, object callbackData, IPropertyAnimationDelegate sender, string clipName);
    }
}
