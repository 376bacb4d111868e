/*
 * Crossfades: the new music starts silent and rises to full volume while the old music falls to
 * silence, both over 1.5 s.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;  // 如果你使用 UniTask 进行异步操作  
using DG.Tweening;  // 引入 DOTween

public class BGMTransitioWithFade : IBGMTransitionStrategy
{
    public async UniTask BGMTransition(AudioItem originAudioItem, AudioItem newAudioItem)
    {
        newAudioItem.audioSource.volume = 0f;
        newAudioItem.Play();
        // Not awaited; it runs alongside a fade-in of the same length, so both end together.
        DOTween.To(() => originAudioItem.audioSource.volume, x => originAudioItem.audioSource.volume = x, 0f, 1.5f);
        await DOTween.To(() => newAudioItem.audioSource.volume, x => newAudioItem.audioSource.volume = x, 1f, 1.5f);
    }
}
