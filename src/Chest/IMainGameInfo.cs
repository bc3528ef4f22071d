namespace Chest
{
    // 主游戏信息接口。
    public interface IMainGameInfo
    {
        // 获取用户名。
        string GetUserName();

        // 获取主游戏版本。
        string GetMainGameVersion();

        // 获取主游戏标识。
        string GetMainGameSign();
    }
}
