namespace GameBase
{
    public class HallServerMsgType
    {
        /// <summary>
        /// 刷新服务器信息
        /// </summary>
        public const string shRefreshServerInfo = "<sh_ServerInfo_Refresh>";
        /// <summary>
        /// 刷新角色信息
        /// </summary>
        public const string shRefreshUser = "<sh_UI>";
        /// <summary>
        /// 刷新用户姓名数组
        /// </summary>
        public const string shRefreshUserNames = "<sh_UI_Names>";
        /// <summary>
        /// 清除用户数据
        /// </summary>
        public const string shClearUsers = "<sh_UI_Clear>";
        /// <summary>
        /// 初始化完成
        /// </summary>
        public const string shInitCompletion = "<sh_Init_Finish>";
        /// <summary>
        /// 用户退出
        /// </summary>
        public const string shUserLeave = "<sh_User_Leave>";
        /// <summary>
        /// 聊天
        /// </summary>
        public const string shPlayerChat = "<sh_Chat>";
        /// <summary>
        /// 用户进入游戏房间
        /// </summary>
        public const string shSelfJoinRoom = "<sh_Qiju_Join_Self>";
        /// <summary>
        /// 筹码不足
        /// </summary>
        public const string shNotEnoughMoney = "<sh_NotEnough_Money>";
        /// <summary>
        /// 队列用户数量
        /// </summary>
        public const string shQueuePlayerCount = "<sh_Queue>";
        /// <summary>
        /// 自己的队列信息
        /// </summary>
        public const string shSelfQueueInfo = "<sh_Queue_Self>";
        /// <summary>
        /// 队列匹配完成
        /// </summary>
        public const string shQueueCompletion = "<sh_Queue_Ok>";
        /// <summary>
        /// 场次应扣税金
        /// </summary>
        public const string shGameTax = "<sh_PaiJu_SvMoney>";
        /// <summary>
        /// 申请延时
        /// </summary>
        public const string shApplyDelay = "<s_Delay>";
        /// <summary>
        /// 主时间总时长
        /// </summary>
        public const string shTotalOperationTime = "<sg_TimeBank_Total>";
        /// <summary>
        /// 当前剩余主时间
        /// </summary>
        public const string shRemainOperationTime = "<sg_TimeBank_Cur>";
        /// <summary>
        /// 场景动画
        /// </summary>
        public const string shSceneAnimation = "<sh_Scene_Play>";
    }
}
