/*
 * Awaitable contract for switching background music from one audio item to another.
 */
using Cysharp.Threading.Tasks;

public interface IBGMTransitionStrategy
{
    /// <summary>
    /// 执行BGM过渡
    /// </summary>
    UniTask BGMTransition(AudioItem originAudioItem, AudioItem newAudioItem);
}
