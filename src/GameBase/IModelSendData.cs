using System.Collections.Generic;
using System.Text;

namespace GameBase
{
    // 发送游戏日志的接口。
    public interface IModelSendData
    {
        // 外界传入编码方式，编码的字符串数组，发送原始数据。
        bool sendData(Encoding srcEncoding,
                      Encoding destEncoding,
                      List<string> data);
    }
}
