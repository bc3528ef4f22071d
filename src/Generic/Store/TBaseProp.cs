using System;

namespace Generic.Store
{
    /// <summary>
    /// 道具服务器返回的道具，data 为属性的 JSON 串。
    /// </summary>
    [Serializable]
    public class TBaseProp
    {
        public string id = string.Empty;
        public string name = string.Empty;
        public string desc = string.Empty;
        /// <summary>
        /// "wuxing-sell": 出售的道具；"wuxing-own": 玩家拥有的道具。
        /// </summary>
        public string dataTag = string.Empty;
        public string data = string.Empty;
    }
}
