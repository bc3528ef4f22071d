using System.Reflection;

namespace GameBase.HJPad
{
    // 绑定信息（由服务器 json 结果解析）。
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TBindingInfo
    {
    }
}
