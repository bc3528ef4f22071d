/*
 * Holds one scene's reward timing: three thresholds checked in order against a single elapsed
 * clock, plus that clock. GetTime gives the threshold the given state waits for.
 */
using System;

namespace Generic
{
    namespace NPC
    {
        [Serializable]
        public class TRewardAnimationTime
        {
            // 奖励掉落的时间
            public float RewardDropTime;
            // 奖励隐藏的时间
            public float RewardHideTime;
            // 地图掉落的时间
            public float MapsDropTime;

            // 已经过去的时间，不能UI
            [NonSerialized]
            public float ElapsedTime;

            public TRewardAnimationTime()
            {
            }
            public void Clear()
            {
                RewardDropTime = 0f;
                RewardHideTime = 0f;
                MapsDropTime = 0f;
                ElapsedTime = 0f;
            }

            /// <summary>
            /// rasNone and any other state give 0.
            /// </summary>
            public float GetTime(TRewardAnimationState state)
            {
                float time = 0f;
                switch (state)
                {
                    case TRewardAnimationState.rasStarting:
                        time = this.RewardDropTime;
                        break;
                    case TRewardAnimationState.rasRewardFall:
                        time = this.RewardHideTime;
                        break;
                    case TRewardAnimationState.rasRewardHide:
                        time = this.MapsDropTime;
                        break;
                }

                return time;
            }
        }
    }
}
