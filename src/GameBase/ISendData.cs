using System.Collections.Generic;

namespace GameBase
{
    // 发送消息的接口。
    public interface ISendData
    {
        // 发送字符串数组。
        bool sendData(List<string> strList);
    }
}
