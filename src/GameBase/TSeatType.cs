namespace GameBase
{
    // 桌面上的座位视角。自己固定为底角，对家固定为顶角（见 GameImport.getSeatTypeBySeatIdx）。
    public enum TSeatType
    {
        stBottom = 0,       // 底（自己）
        stLeft = 1,         // 左（上家）
        stTop = 2,          // 顶（对家）
        stRight = 3,        // 右（下家）
        stLast = 4,         // 座位数，也用作桌面中心的序号

        stSelf = stBottom   // 自己
    }
}
