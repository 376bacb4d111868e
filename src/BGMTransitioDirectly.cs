/*
 * Starts the new music at its current volume and fades the old music to silence over 1.5 s; the
 * returned task ends when that fade ends.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;  // 如果你使用 UniTask 进行异步操作  
using DG.Tweening;  // 引入 DOTween  

public class BGMTransitioDirectly : IBGMTransitionStrategy
{
    public async UniTask BGMTransition(AudioItem originAudioItem, AudioItem newAudioItem)
    {
        newAudioItem.Play();

        await DOTween.To(() => originAudioItem.audioSource.volume, x => originAudioItem.audioSource.volume = x, 0f, 1.5f);
    }
}
