namespace Components.CreateAvatar
{
    /// <summary>
    /// 声明选择部件界面代理接口。
    /// </summary>
    public interface ISelectElementDelegate
    {
        /// <summary>
        /// 事件: 选择新部件。
        /// </summary>
        /// <param name="sender">触发对象.</param>
        /// <param name="tag">触发对象标签.</param>
        /// <param name="ct">部件的改变类型.</param>
        void OnSelectElement(object sender,
                             string tag,
                             SelectElementButton.TChangeType ct);
    }
}
