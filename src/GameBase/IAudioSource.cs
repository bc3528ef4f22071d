/*
 * Lets a shared sound setting enable or disable any audio source.
 */
namespace GameBase
{
    // 统一的音频播放源的接口。
    public interface IAudioSource
    {
        void changeSoundConfig(bool isCanPlaying);
    }
}
