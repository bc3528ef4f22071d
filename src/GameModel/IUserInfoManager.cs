/*
 * Returns the player information for a seat given as a TSeatType.
 */
using GameBase;

namespace GameModel
{
    // 按座位视角提供玩家信息。
    public interface IUserInfoManager
    {
        TCharacterBase GetUserInfo(TSeatType seat);
    }
}
