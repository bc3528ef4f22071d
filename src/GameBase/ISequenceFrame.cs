/*
 * Lets an animation player report each frame change and its completion to the owner.
 */
namespace GameBase
{
    // 序列帧动画的回调：帧号改变或播放完成时通知(完成且被中止时帧号为-1)
    public interface ISequenceFrame
    {
        void didReceiveFrameChanged(object callbackData, int frameIdx, int prevFrameIdx, bool isCompletion);
    }
}
