/*
 * Chest module version string sent in the support request.
 */
namespace Chest
{
    //宝箱配置文件
    public class Chestconfigure
    {
        public static string csVersion = "1.0.0";
    }
}
