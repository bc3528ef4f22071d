using UnityEngine;

namespace Components
{
    /// <summary>
    /// 声明评论反馈代理接口类。
    /// </summary>
    public interface IReviewDelegate
    {
        /// <summary>
        /// 事件: 点击评论按钮。
        /// </summary>
        /// <param name="sender">触发对象.</param>
        /// <param name="isGotoReview">是否前往评论.</param>
        void OnReviewButtonClick(GameObject sender, bool isGotoReview);
    }
}
