namespace ScripCardType
{
    // 吃牌类型。取值0..5与吃牌树的位对应（第j位即第j种，见 TScripCardConst.csEatTypeEnumCount）。
    public enum TEatType
    {
        etNull = -1,        // 无（未用的比牌）

        etHead = 0,         // 吃在头：x, x+1, x+2
        etMiddle = 1,       // 吃在中：x-1, x, x+1
        etTrail = 2,        // 吃在尾：x-2, x-1, x
        etHitchSingle = 3,  // 绞牌：x, x, 另一大小的x
        etHitchDouble = 4,  // 绞牌：另一大小的x两张, x
        et2710 = 5          // 二七十
    }
}
