namespace Generic
{
    namespace NPC
    {
        // 奖励动画的状态
        public enum TRewardAnimationState
        {
            // 没有动画
            rasNone,
            // 动画开始，等待奖励掉落
            rasStarting,
            // 奖励掉落中
            rasRewardFall,
            // 奖励隐藏，等待地图掉落
            rasRewardHide
        }
    }
}
