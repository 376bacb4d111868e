/*
 * Pools AudioSource objects under this persistent GameObject, lends them out for sound effects and
 * background music, and takes them back when playback ends. Init must run first, because it
 * creates the collections and queues ten sources, one per frame. A sound effect returns its item
 * to the pool and starts a 30-second countdown on the clip name, which FixedUpdate runs down
 * before calling Loader.Unload; playing that sound again cancels the countdown. Music keeps one
 * current looping item, switches it through a transition strategy, and recycles the old item with
 * an immediate Loader.Unload.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 启动时候,音频物件池生成
/// 播放音效时候,动态从物件池获取AudioSource,不存在则生成新的AudioSource
/// 播放结束后会主动回收AudioSource
/// 播放时可选择直接播放,以及evenlope播放,设置播放音量梯度和播放梯度时间
/// 也可以选择不回收AudioSource
/// </summary>
public class AudioSystem : MonoBehaviour, ISystem
{
    /// <summary>
    /// Init sets this to this same GameObject, so every pooled source is a child of it and Deinit
    /// destroys the whole system.
    /// </summary>
    private GameObject m_goAudioSystemRoot;

    [SerializeField]
    private List<AudioItem> m_lUsingAudioItem;

    /// <summary>
    /// Maps a clip name to the seconds left before unloading. RecycledAudioItem adds entries;
    /// PlaySoundEffect or the countdown removes them.
    /// </summary>
    [SerializeField]
    private Dictionary<string, float> m_dAudioClipLifeTime;

    [SerializeField]
    private Queue<AudioItem> m_qRecycledAudioItem;

    /// <summary>
    /// The single looping BGM item. It is null until the first SetBGM and again after
    /// PlayBGMSequence clears it.
    /// </summary>
    private AudioItem m_pCurrentBGMAudioItem;

    /// <summary>
    /// InitAudioSource and GetAudioItem share this counter, so each created GameObject gets a
    /// distinct numbered name.
    /// </summary>
    private int m_iAudioSourceCount;

    private const int INIT_AUDIO_SOURCE_COUNT = 10;
    private const float RECYCLE_ASSET_TIME = 30.0f;

    private bool m_bInitialized = false;

    #region Unity 生命周期函数

    private void Awake()
    {
        AudioSettings.OnAudioConfigurationChanged += OnAudioConfigurationChanged;
        // Keeps the pool and the playing music alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        AudioSettings.OnAudioConfigurationChanged -= OnAudioConfigurationChanged;
    }

    private void FixedUpdate()
    {
        // The null check covers fixed steps that run before Init creates the dictionary.
        if (m_dAudioClipLifeTime != null && m_dAudioClipLifeTime.Count > 0)
        {
            // Iterating over a snapshot of the keys lets entries be removed or changed inside the
            // loop without invalidating the enumerator.
            foreach (string strClipName in m_dAudioClipLifeTime.Keys.ToArray())
            {
                if (m_dAudioClipLifeTime[strClipName] <= 0)
                {
                    // 释放大型音频资源
                    Loader.Unload(strClipName);
                    m_dAudioClipLifeTime.Remove(strClipName);
                }
                else
                {
                    // With a 0.02 s fixed step, a 30 s entry takes 1500 steps to reach zero and is
                    // unloaded on the step after that.
                    m_dAudioClipLifeTime[strClipName] -= Time.fixedDeltaTime;
                }
            }
        }
    }

    #endregion Unity 生命周期函数

    private void OnAudioConfigurationChanged(bool deviceWasChanged)
    {

    }

    /// <summary>
    /// 切换本state的bgm对象
    /// </summary>
    /// <param name="soundPath">目标bgm路径</param>
    /// <param name="transitionStrategy">切换策略</param>
    /// <returns></returns>
    public async UniTask SetBGM(string soundPath, IBGMTransitionStrategy transitionStrategy)
    {
        // The BGM is compared by clip name, so the asset name is taken from the load path.
        if (m_pCurrentBGMAudioItem != null)
            if (m_pCurrentBGMAudioItem.clipName == System.IO.Path.GetFileName(soundPath))
                return;

        // The item is taken before the await, so it already sits in the using list while the clip
        // loads.
        AudioItem newAudioItem = GetAudioItem();

        AudioClip audioClip = await Loader.LoadAsync<AudioClip>(soundPath);

        newAudioItem.SetClipLoop(audioClip);

        // 当当前没有bgm时候,替换current,并且播放,直接返回
        if (m_pCurrentBGMAudioItem == null)
        {
            m_pCurrentBGMAudioItem = newAudioItem;
            m_pCurrentBGMAudioItem.Play();
        }
        else
        {
            // Current is switched to the new item before the transition is awaited, so a later
            // SetBGM during the fade compares against the new clip's name.
            AudioItem originAudioItem = m_pCurrentBGMAudioItem;
            m_pCurrentBGMAudioItem = newAudioItem;

            // 等待策略处理
            await transitionStrategy.BGMTransition(originAudioItem, m_pCurrentBGMAudioItem);

            // 销毁策略处理后的多余bgm,释放内存
            RecycledAudioItemDirectly(originAudioItem);
        }
    }

    /// <summary>
    /// 播放bgm序列:仅当firstBGM被播放完后才能播放loopBGM
    /// </summary>
    /// <param name="firstBGMPath"></param>
    /// <param name="loopBGMPath"></param>
    /// <param name="transitionStrategy"></param>
    public async UniTaskVoid PlayBGMSequence(string firstBGMPath, string loopBGMPath, IBGMTransitionStrategy transitionStrategy)
    {
        // 清除之前的bgm
        if (m_pCurrentBGMAudioItem != null)
        {
            // The old music is recycled with an immediate unload before the first clip loads, so
            // nothing plays during that load.
            RecycledAudioItemDirectly(m_pCurrentBGMAudioItem);
            m_pCurrentBGMAudioItem = null;
        }

        // 播放第一阶段bgm
        AudioItem firstAudioItem = GetAudioItem();
        AudioClip firstClip = await Loader.LoadAsync<AudioClip>(firstBGMPath);
        // Awaiting the one-shot delay makes the loop part start only after the first part's
        // duration. If nothing else sets music in the meantime, current is still null, so SetBGM
        // starts the loop directly without the strategy.
        await firstAudioItem.PlayClipOnce(firstClip);

        // 播放完了就释放,让给下一个bgm使用
        RecycledAudioItemDirectly(firstAudioItem);

        // 播放第二阶段bgm
        await SetBGM(loopBGMPath, transitionStrategy);
    }

    /// <summary>
    /// 回收Audio
    /// </summary>
    /// <param name="audioItem"></param>
    private void RecycledAudioItem(AudioItem audioItem)
    {
        // Starts or restarts the 30-second countdown for this clip name. The source goes back to
        // the queue at once, but the clip stays loaded until FixedUpdate unloads it.
        m_dAudioClipLifeTime[audioItem.clipName] = RECYCLE_ASSET_TIME;
        m_lUsingAudioItem.Remove(audioItem);
        m_qRecycledAudioItem.Enqueue(audioItem);
    }

    /// <summary>
    /// 移除 + 释放 + 回收Audio
    /// 通常用在需要主动控制播放时机 或者 bgm序列切换时
    /// </summary>
    /// <param name="audioItem"></param>
    private void RecycledAudioItemDirectly(AudioItem audioItem)
    {
        // An empty name means Reset ran and no clip was set; in that case the method returns
        // before touching Loader or the collections.
        if (audioItem.clipName == string.Empty)
            return;
        // Unloads now instead of starting a countdown, so a music asset is released as soon as its
        // item is recycled.
        Loader.Unload(audioItem.clipName);
        m_lUsingAudioItem.Remove(audioItem);
        m_qRecycledAudioItem.Enqueue(audioItem);
    }

    /// <summary>
    /// 获取资产:
    /// 当资源池存在AudioSource时,获取回收的对象
    /// 否则,动态生成,但该AudioSource在使用后会被主动回收到池内
    /// </summary>
    /// <returns></returns>
    private AudioItem GetAudioItem()
    {
        // Reuses a queued source when there is one; Reset restores volume 1 and clears the old
        // clip and name before the item is handed out.
        if (m_qRecycledAudioItem.Count > 0)
        {
            AudioItem asset = m_qRecycledAudioItem.Dequeue();
            asset.Reset();
            m_lUsingAudioItem.Add(asset);

            return asset;
        }

        // When the queue is empty, a new child source is built. It joins the same queue when it is
        // recycled, so the pool grows by one.
        m_iAudioSourceCount++;
        GameObject audioSourceObject = new GameObject(string.Format("AudioSource_{0}", m_iAudioSourceCount));
        audioSourceObject.transform.SetParent(m_goAudioSystemRoot.transform);
        AudioSource audioSource = audioSourceObject.AddComponent<AudioSource>();
        // Turned off so that a fresh source makes no sound until a clip is assigned and played.
        audioSource.playOnAwake = false;

        AudioItem audioItem = new AudioItem(audioSource);
        m_lUsingAudioItem.Add(audioItem);
        audioItem.Reset();
        return audioItem;
    }

    /// <summary>
    /// 播放音效:播放结束后会回收AudioSource
    /// </summary>
    /// <param name="soundPath"></param>
    /// <returns></returns>
    public async UniTask PlaySoundEffect(string soundPath)
    {
        AudioItem item = GetAudioItem();

        // 取消生命周期
        string clipName = System.IO.Path.GetFileName(soundPath);
        // Cancels the unload countdown left by an earlier play of this clip name before loading
        // the clip again.
        if (m_dAudioClipLifeTime.ContainsKey(clipName))
        {
            m_dAudioClipLifeTime.Remove(clipName);
        }

        AudioClip audioClip = await Loader.LoadAsync<AudioClip>(soundPath);

        await item.PlayClipOnce(audioClip);

        RecycledAudioItem(item);
    }

    /// <summary>
    /// 播放默认的点击UI音效
    /// </summary>
    public void PlayClickSound()
    {
        // Fire-and-forget: the caller does not wait for the sound to end.
        PlaySoundEffect("Audio/audio_click").Forget();
    }

    private async UniTaskVoid InitAudioSource()
    {
        // Yields one frame after each source, spreading the ten creations over ten frames. A
        // GetAudioItem call during that time may build extra sources while the queue is still
        // empty.
        for (int i = 0; i < INIT_AUDIO_SOURCE_COUNT; ++i)
        {
            m_iAudioSourceCount++;
            GameObject audioSourceObject = new GameObject(string.Format("AudioSource_{0}", m_iAudioSourceCount));
            audioSourceObject.transform.SetParent(m_goAudioSystemRoot.transform);
            AudioSource audioSource = audioSourceObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;

            m_qRecycledAudioItem.Enqueue(new AudioItem(audioSource));
            await UniTask.Yield();
        }
    }

    /// <summary>
    /// This value is only stored here; nothing in this class sets or checks it.
    /// </summary>
    public bool Initialized { get => m_bInitialized; set => m_bInitialized = value; }

    public void Deinit()
    {
        Destroy(m_goAudioSystemRoot);
    }

    #region IOC

    private IArchitecture m_pArchitecture;

    public IArchitecture GetArchitecture()
    {
        return m_pArchitecture;
    }

    /// <summary>
    /// Must run before any play call, because the list, the queue and the dictionary are null until
    /// this point.
    /// </summary>
    public void Init()
    {
        gameObject.name = "AudioSystemRoot";
        m_goAudioSystemRoot = gameObject;
        m_lUsingAudioItem = new List<AudioItem>();
        m_qRecycledAudioItem = new Queue<AudioItem>();

        // 初始化维护音频生命周期的队列
        m_dAudioClipLifeTime = new Dictionary<string, float>();

        // 初始化音频池
        m_iAudioSourceCount = 0;
        // Not awaited, so Init returns before the pool is filled.
        InitAudioSource().Forget();
    }

    public void SetArchitecture(IArchitecture architecture)
    {
        m_pArchitecture = architecture;
    }

    #endregion IOC
}
