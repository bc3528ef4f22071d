/*
 * Holds the message type tags for the equipped-item messages exchanged with the server: info,
 * launch, rewards, status, upgrade, revive, requirement and money change.
 */
namespace Components.GameProp
{
    public class PropSvrMsgType
    {
        public const string csPropInfo = "<s_equiped_prop_info>";

        public const string csPropLaunch = "<s_equiped_prop_launch>";

        public const string csPropRewards = "<s_equiped_prop_rewards>";

        public const string csPropStatus = "<s_equiped_prop_status>";

        public const string sgPropUpgrade = "<s_equiped_prop_upgrade>";

        public const string sgPropResurrection = "<s_equiped_prop_resurrection>";

        public const string sgPropRequirement = "<s_equiped_prop_requirement>";

        public const string sgPropMoneyChange = "<s_equiped_money_change>";
    }
}
