/*
 * IDs, angle brackets included, under which TGameCommBase registers its common game message
 * handlers.
 */
namespace GameModel
{
    public class TGameCommonMsgType
    {
        public const string sg_Begin_Play = "<sg_Begin_Play>";
        public const string sg_Pai_Pu = "<sg_Pai_Pu>";
        public const string sg_Win_Balance = "<sg_Win_Balance>";
        public const string sg_Win_MoneyChange = "<sg_Win_MoneyChange>";
        public const string sg_Hit_ActivePlayer = "<sg_Hit_ActivePlayer>";
    }
}
