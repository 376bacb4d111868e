/*
 * Wraps one pooled AudioSource and records the name of the clip last given to it, so the pool
 * owner can use that name when the source is recycled. Playback is either one-shot, which is
 * awaited for the clip's length, or looping, where the clip can be set first and started later by
 * Play.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// audio item是核心的audioSource封装,维护AudioSource
/// </summary>
public class AudioItem
{
    private AudioSource m_pAudioSource;

    private string m_sClipName;
    public AudioSource audioSource => m_pAudioSource;

    public string clipName => m_sClipName;

    public AudioItem(AudioSource audioSource)
    {
        m_pAudioSource = audioSource;
    }

    /// <summary>
    /// 重置Audiosource
    /// </summary>
    public void Reset()
    {
        // Clearing the clip, the name and the volume matters for pooled reuse: a BGM transition
        // may have faded the volume to 0, and an empty name marks the item as holding no clip.
        m_pAudioSource.clip = null;
        m_sClipName = string.Empty;
        m_pAudioSource.volume = 1;
    }

    /// <summary>
    /// 播放一次音频,等到播放结束再释放
    /// </summary>
    /// <param name="clip"></param>
    /// <returns></returns>
    public async UniTask PlayClipOnce(AudioClip clip)
    {
        m_pAudioSource.loop = false;
        m_pAudioSource.clip = clip;
        m_sClipName = clip.name;
        m_pAudioSource.Play();

        // Waits for the clip length in whole milliseconds plus one; a 2.5 s clip gives 2501 ms.
        // The cast truncates any fraction of a millisecond.
        await UniTask.Delay((int)(clip.length * 1000) + 1);
    }

    /// <summary>
    /// 播放loop音效: 如果传入了clip,则更新路径
    /// </summary>
    /// <param name="clip">可选,需要播放的音效</param>
    public void PlayClipLoop(AudioClip clip = null)
    {
        if (clip != null)
        {
            m_pAudioSource.clip = clip;
            m_sClipName = clip.name;
        }    

        m_pAudioSource.loop = true;          
        m_pAudioSource.Play();            // 开始播放
    }

    /// <summary>
    /// 不播放转换loop状态,并设置clip
    /// </summary>
    /// <param name="clip">需要播放的音效</param>
    public void SetClipLoop(AudioClip clip)
    {
        m_pAudioSource.loop = true;
        m_pAudioSource.clip = clip;
        m_sClipName = clip.name;
    }

    /// <summary>
    ///  播放
    /// </summary>
    public void Play()
    {
        m_pAudioSource.Play();
    }
}
