/*
 * Toolbar event kinds numbered implicitly from zero, and effect event kinds with fixed explicit
 * values.
 */
using UnityEngine;




/// <summary>
///  工具条事件类型
/// </summary>
public enum TToolBarEvetTpye
{
    /// <summary>
    /// 音效开。
    /// </summary>
    tbetSoundTurnOn = 0,
    /// <summary>
    /// 音效关。
    /// </summary>
    tbetSoundTurnOff,
    /// <summary>
    /// 返回。
    /// </summary>
    tbetReturn,
    /// <summary>
    /// 帮助。
    /// </summary>
    tbetHelp,
    /// <summary>
    /// 答疑。
    /// </summary>
    tbetGuide,
}



/// <summary>
/// Values are set explicitly, so moving an entry never changes its number.
/// </summary>
public enum XftEventType
{
    CameraShake = 0,    // 摄像机震动
    Sound = 1,          // 音效
    Light = 2,          // 灯光组件
    CameraRadialBlur = 3,   // 摄像机径向模糊
    CameraGlow = 4,     // 摄像机泛光效果
    CameraRadialBlurMask = 5,   // 径向模糊遮罩
    CameraColorInverse = 6, // 屏幕部分区域反色
    TimeScale = 7       // 时间缩放
}
