/*
 * 游戏模型用到的枚举。TPaoType、TTableHuXiType 只由服务器的整数转换而来，代码未指名取值。
 */
namespace GameModel
{
    #region THuaYang
    // 花样（特殊胡牌牌型）。非零值为1..N，标题取 HuaYangTitle[(int)huaYang - 1]。
    public enum THuaYang
    {
        hyNull = 0,         // 无花样
        hyPaoShuang,        // 跑双
        hyQiDui,            // 小七对
        hyShuangLong,       // 双龙
        hyWuFu,             // 五福

        None = hyNull,      // 同 hyNull
        HY_NORMAL = hyNull  // 同 hyNull
    }
    #endregion

    #region TTiType
    // 提牌来源。除下列两种外的值为手中四张直接提出。
    public enum TTiType
    {
        ttWei = 0,          // 偎牌上提
        ttHand3 = 1         // 手中坎牌（三张）上提
    }
    #endregion

    #region TPaoType
    // 跑牌类型（服务器给出）。
    public enum TPaoType
    {
    }
    #endregion

    #region TTableHuXiType
    // 桌面胡息类型（服务器给出）。
    public enum TTableHuXiType
    {
    }
    #endregion

    #region SwaneeActionType
    // 动作特效，作为 RoomPlayerManager.OutCardPrefabs 的下标。
    public enum SwaneeActionType
    {
        saChi = 0,          // 吃
        saBi,               // 比
        saPeng,             // 碰
        saWei,              // 偎
        saKan,              // 坎
        saPao,              // 跑
        saTi                // 提
    }
    #endregion
}
