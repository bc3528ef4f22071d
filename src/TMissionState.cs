/// <summary>
/// 定义任务状态类型。
/// </summary>
public enum TMissionState
{
    /// <summary>
    /// 任务无状态。
    /// </summary>
    msNone = 0,
    /// <summary>
    /// 任务已被接受。
    /// </summary>
    msAccepted = 1,
    /// <summary>
    /// 任务已完成且成功。
    /// </summary>
    msSuccessful = 2,
    /// <summary>
    /// 任务已完成但失败。
    /// </summary>
    msFail = 3
}
