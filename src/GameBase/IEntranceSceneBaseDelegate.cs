using GameBase;

namespace GameBase
{
    // 进入服务器场景代理基接口。
    public interface IEntranceSceneBaseDelegate
    {
        // 请求场景完成。
        void requireSceneCompletion(IEntranceSceneBase scene,
                                    TGameServerBase joinedServer);

        // 请求clone数据。
        EntranceCommDataBase requireCloneData();
    }
}
