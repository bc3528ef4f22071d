namespace Components.Map
{
    /// <summary>
    /// 声明岛屿地图管理器代理接口。
    /// </summary>
    public interface IIslandsMapMgrDelegate
    {
        /// <summary>
        /// 地图选择退出。
        /// </summary>
        void onIslandsMapExit();

        /// <summary>
        /// 地图被选择。
        /// </summary>
        /// <param name="index">选择的地图序号.</param>
        void onIslandsMapSelected(int index);
    }
}
