using System;

namespace Components.GameProp
{
    /// <summary>
    /// 描述买卖、装备卸载道具返回结果信息。
    /// </summary>
    [Serializable]
    public struct TPropOperateResult
    {
        /// <summary>
        /// 命令是否执行成功。
        /// </summary>
        public bool succ;

        /// <summary>
        /// 在执行命令时由服务器端发回的信息。
        /// </summary>
        public string msg;

        /// <summary>
        /// 道具ID。
        /// </summary>
        public string id;

        /// <summary>
        /// 道具状态。
        /// </summary>
        public TEquipedPropStatus statusInfo;
    }
}
