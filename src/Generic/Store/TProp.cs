using System;

namespace Generic.Store
{
    /// <summary>
    /// 描述商店道具，attribute 为出售属性(TSellAttribute)或拥有属性(TOwnAttribute)。
    /// </summary>
    [Serializable]
    public struct TProp<T>
    {
        /// <summary>
        /// 道具的Id.
        /// </summary>
        public string id;

        /// <summary>
        /// 道具名称。
        /// </summary>
        public string name;

        /// <summary>
        /// 道具描述。
        /// </summary>
        public string desc;

        /// <summary>
        /// 道具属性。
        /// </summary>
        public T attribute;
    }
}
