/*
 * Collects the text the game's forms show, grouped by form, plus small helpers that build display
 * strings from those constants.
 */
using System;
using GameBase;

public class Messages
{
    #region LoginForm.csm
    public const String Login_Empty_User = "用户名不能为空，请重新输入。";
    public const String Login_Empty_Password = "密码不能为空，请重新输入。";
    public const String Login_Await = "正在登录服务器，请稍候。。。";
    #endregion

    #region EntranceForm.csm
    /// <summary>
    /// Filled by formatServerMutiple with the server multiple.
    /// </summary>
    public const String Entrance_Server_Board_Mutiple = "难度  {0}";
    public const String Entrance_Chip = "   悟性：";
    public const String Entrance_Server_Multiple = "倍数：";
    public const String Entrance_Server_Limit = "限制金额：";
    public const String Entrance_Server_Invalid = "对不起，此服务器暂不可用，请选择其它服务器。";
    #endregion

    #region RoomForm.csm
    public const String Room_Grade = "等级：";
    public const String Room_Chat_Hint = "";
    /// <summary>
    /// The placeholders are filled by formatServerInfo with Game_Name, the server name, the
    /// multiple and the game version.
    /// </summary>
    public const String Room_Server_Info = "{0}-{1}-{2}倍      v{3}";
    public const String Room_Fold_Cards = "不要";
    public const String RemainCardCountOne = "一张";
    public const String RemainCardCountTwo = "两张";
    public const String RemainCardCountThree = "三张";
    public const String RemainCardCountZero = "赢了";
    #endregion

    #region PlayerInfoForm.csm
    public const String Room_Player_Grade = "级";
    public const String Room_Player_Default_Region = "广东.深圳";
    #endregion

    #region BalanceForm.csm
    public const String Balance_Player_Grade = "级";
    #endregion

    #region Others
    /// <summary>
    /// Filled with the prefab name and the animation name when LandlordAvatarsCfgs finds no config
    /// entry for them.
    /// </summary>
    public const String Animation_Params_Error = "{0}: {1}动作无法找到相应配置";

    public static readonly String[] csMaleDressTypes = { "西服", "外套", "发型" };
    public static readonly String[] csFemaleDressTypes = { "短袖", "裙子", "长袖", "发型" };

    /// <summary>
    /// Indexed by the remaining card count: 0 gives the win text, and 1 to 3 give the matching
    /// remaining-count text.
    /// </summary>
    public static readonly String[] csBubble_Card_Counts = { "赢了", "剩1张", "剩2张", "剩3张" };

    /// <summary>
    /// Appends the chip label and the chip amount to the name, with no spacing beyond what
    /// Entrance_Chip holds.
    /// </summary>
    public static string formatBaseInfo(TCharacterBase ch)
    {
        string result = ch.m_Name;
        result = result + Entrance_Chip + ch.m_Chip.ToString();
        return result;
    }

    public static string formatGradeInfo(int grade)
    {
        string result = Room_Grade + grade.ToString();
        return result;
    }

    /// <summary>
    /// Maps counts 0 to 3 to fixed text; every other count, negatives included, gives an empty
    /// string.
    /// </summary>
    public static String formatRemainCardCount(int remainCount)
    {
        if (remainCount == 1)
        {
            return RemainCardCountOne;
        }
        else if (remainCount == 2)
        {
            return RemainCardCountTwo;
        }
        else if (remainCount == 3)
        {
            return RemainCardCountThree;
        }
        else if (remainCount == 0)
        {
            return RemainCardCountZero;
        }
        else
        {
            return "";
        }
    }
    public const String Game_Name = "跑得快";
    public static String formatPlayerGrade(int grade)
    {
        return grade.ToString() + "级";
    }

    public static String formatServerMutiple(ulong mutiple)
    {
        return String.Format(Entrance_Server_Board_Mutiple, mutiple);
    }

    public static String formatServerInfo(TGameServerBase svr, String gameVersion)
    {
        return String.Format(Room_Server_Info, Game_Name, svr.m_ServerName, svr.m_Multiple, gameVersion);
    }
    #endregion

    public const String csRegSuccHint = "<color=green>{0}</color>, 恭喜您已成功注册黄金岛帐号！\n您现在可以体验黄金岛游戏，加油！";
    public const String csReviewMsg = "您的牌技太棒了，黄金岛很\n喜欢您！给我们5星吧^_^";
    public const String csBubble_Fold = "不要";

    /// <summary>
    /// Filled by formatBombTax with the tax amount.
    /// </summary>
    public const String BombTax_Hint = "炸弹消耗悟性{0}";
    public static string formatBombTax(int tax)
    {
        return String.Format(Messages.BombTax_Hint, tax);
    }

    internal static string InvalidProductIdentifer;
    internal static string NoPurchaseRight;
    internal static string ProductsRequestFailed;
}
