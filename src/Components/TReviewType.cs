namespace Components
{
    /// <summary>
    /// 评论反馈类型类型。
    /// </summary>
    public enum TReviewType
    {
        /// <summary>
        /// 无类型。
        /// </summary>
        rtNone = 0,

        /// <summary>
        /// 已评论。
        /// </summary>
        rtReviewed = 1,

        /// <summary>
        /// 稍后评论。
        /// </summary>
        rtReviewLater = 2,

        /// <summary>
        /// 取消评论。
        /// </summary>
        rtReviewReject = 3
    }
}
