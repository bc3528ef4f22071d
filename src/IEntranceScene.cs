/*
 * Extends the base entrance scene with avatar updates and dress-expiry notices.
 */
using GameBase;

public interface IEntranceScene : IEntranceSceneBase
{
    // 更新Avatar信息。
    void updateAvatarInfos(TCharacterBase chr, bool isCompletion);

    // 收到过期信息。
    void didReceiveDressExpired(TDressExpiredMessage msg);
}
