/*
 * Defines the tag string that marks each kind of entrance server message, which EntranceCommBase
 * binds to a handler, plus the result words of the logon reply.
 */
namespace GameBase {
  public class EntranceServerMsgType {
    public const string shAvatarOverdueMessage = "<sh_Avatar_Overdue_Msg>";
    public const string shGuideMessage = "<sh_Guide_Msg>";
    public const string shLogon = "<sh_Logon>";
    public const string shPlayerInfo = "<sh_Player_Info>";
    public const string shPlayerRegion = "<sh_Player_Region>";
    public const string shConsortiaInfo = "<sh_Consortia_Info>";
    public const string shPromotions = "<sh_Gift_Chip>";
    public const string shRechargePropsInfo = "<sh_Props>";
    public const string shAvatarStart = "<sh_Avatar_Start>";
    public const string shAvatarItem = "<sh_Avatar_Item>";
    public const string shAvatarEnd = "<sh_Avatar_End>";
    public const string shError = "<s_Error>";
    public const string shDressConfigUpdated = "<sh_Dress_Config_Updated>";

    public const string shServerInfo = "<sh_SI>";
    public const string shRefreshServersCompletion = "<sh_Server_Finish>";

    /// <summary>
    /// These are the same words as the lower-case cases the logon handler compares field 1 against.
    /// </summary>
    public const string csSignInSucc = "success";
    public const string csUnregister = "unregister";
    public const string csResetPassword = "resetpassword";
    public const string csCreateAvatar = "create_avatar";


  }
}
