using System.Collections.Generic;

namespace Components.CreateAvatar
{
    /// <summary>
    /// 界面注册委托。
    /// </summary>
    public interface ICreateAvatarGUIDelegate
    {
        /// <summary>
        /// 请求完成捏脸。
        /// </summary>
        /// <returns>合法的请求返回真，否则返回假。</returns>
        bool requestToCreateAvatar();

        /// <summary>
        /// 请求改变捏脸部件。
        /// </summary>
        /// <param name="itemType">部件类型.</param>
        /// <param name="index">改变的索引.</param>
        /// <returns>合法的请求返回真，否则返回假。</returns>
        bool requestToChangeAvatarItem(string itemType, int index);

        /// <summary>
        /// 请求显示随机捏脸.
        /// </summary>
        /// <param name="selectedItems">已经选择好的捏脸部件列表.</param>
        /// <returns>合法的请求返回真，否则返回假。</returns>
        bool requestToShowRandomAvatar(List<TCreateAvatarItemInfo> selectedItems);

        /// <summary>
        /// 请求退出捏脸场景。
        /// </summary>
        void requestToQuit();
    }
}
