/*
 * Login, avatar-creation and sign-in callbacks for a server scene, extending the scene-base
 * delegate.
 */
using GameBase;

public interface IServerSceneListern : IEntranceSceneBaseDelegate
{
    void RequestCancelLogin();

    void LoginEntrance(GameServerScene scene, TLoginInfo loginInfo);

    void RequestToCreateAvatar();

    void didReceiveSignInCompletion(EntranceCommDataBase data);
}
