using GameBase;

// EntranceComm将收到的消息交付给它的IEntranceCommDelegate。
public interface IEntranceCommDelegate
{
    // 更新Avatar信息。
    void updateAvatarInfos(TCharacterBase chr, bool isCompletion);
    
    // 收到过期信息。
    void didReceiveDressExpired(TDressExpiredMessage msg);
}
