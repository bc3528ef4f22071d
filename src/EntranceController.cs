/*
 * Links the entrance comm object and scene to this controller and passes comm callbacks on to the
 * scene. initController must run first; it makes this object the delegate of both. The two
 * callbacks forward to the scene cast to IEntranceScene.
 */
using GameBase;

public class EntranceController : EntranceControllerBase, IEntranceCommDelegate
{
    public EntranceController()
    {
    }

    public void initController(CommBase commBase, IEntranceSceneBase sceneBase)
    {
        // Any commBase that is not an EntranceCommBase becomes null, and the delegate setup for it
        // is skipped.
        this.m_EntranceCommBase = (commBase as EntranceCommBase);
        this.m_EntranceSceneBase = sceneBase;
        if (this.m_EntranceCommBase != null)
        {
            this.m_EntranceCommBase.setDelegateBase(this);
        }
        if (this.m_EntranceSceneBase != null)
        {
            this.m_EntranceSceneBase.setDelegateBase(this);
        }
    }

    public override void updateDressConfig()
    {
        TextLog.writeLine(TLogType.ltLog, "updateDressConfig");
        // Starts the store configuration update from a fixed page.
        Generic.Store.StoreConfigureUpdate.Instance.UpdateStroeConfigure("http://dressconfig.example/DressConfigs.html");
    }

    public void updateAvatarInfos(TCharacterBase chr, bool isCompletion)
    {
        // The scene must implement IEntranceScene, or the as-cast gives null and the call throws.
        if (this.m_EntranceSceneBase != null)
        {
            (this.m_EntranceSceneBase as IEntranceScene).updateAvatarInfos(chr, isCompletion);
        }
    }

    public void didReceiveDressExpired(TDressExpiredMessage msg)
    {
        if (this.m_EntranceSceneBase != null)
        {
            (this.m_EntranceSceneBase as IEntranceScene).didReceiveDressExpired(msg);
        }
    }
}
