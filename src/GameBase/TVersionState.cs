/*
 * Declares version check outcomes; zero means no update is needed.
 */
namespace GameBase
{
    // 版本检查的结果。
    public enum TVersionState
    {
        gsNone = 0      // 无需更新
    }
}
