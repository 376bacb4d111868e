/*
 * Plays a sound through AudioSystem when its Button is clicked or the pointer enters it. The
 * system is looked up lazily through QFramework's GetSystem and cached after the first successful
 * lookup. Each sound is started without waiting for it to finish.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 按钮音效效果组件
/// 使用方法：将此脚本挂载到需要音效的按钮上即可
/// 支持点击音效和鼠标悬停音效
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonAudioEffect : MonoBehaviour, IPointerEnterHandler, IController
{
    [Header("音效路径")]
    [Tooltip("点击音效路径")]
    [SerializeField] private string clickSoundPath = "Audio/Button_Click";
    
    [Tooltip("悬停音效路径")]
    [SerializeField] private string hoverSoundPath = "Audio/Button_Hover";
    
    [Header("音效开关")]
    [SerializeField] private bool enableClickSound = true;
    [SerializeField] private bool enableHoverSound = true;
    
    private Button button;
    private AudioSystem audioSystem;
    private bool audioSystemInitialized = false;

    private void Awake()
    {
        button = GetComponent<Button>();
        
        // The flag is read only here and in OnDestroy, so changing enableClickSound after Awake
        // neither adds nor removes the click sound.
        if (enableClickSound)
        {
            button.onClick.AddListener(OnButtonClick);
        }
    }



    /// <summary>
    /// 获取音频系统实例（安全初始化）
    /// </summary>
    private AudioSystem GetAudioSystem()
    {
        // A failed lookup leaves the flag false, so the next click or hover tries again. Once the
        // system is found, it is reused without another lookup.
        if (!audioSystemInitialized)
        {
            try
            {
                audioSystem = this.GetSystem<AudioSystem>();
                audioSystemInitialized = true;
            }
            catch
            {
                audioSystem = null;
            }
        }
        return audioSystem;
    }

    /// <summary>
    /// 按钮点击处理
    /// </summary>
    private void OnButtonClick()
    {
        var audioSys = GetAudioSystem();
        if (audioSys != null && !string.IsNullOrEmpty(clickSoundPath))
        {
            audioSys.PlaySoundEffect(clickSoundPath).Forget();
        }
    }

    /// <summary>
    /// 鼠标悬停效果
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // No hover sound plays over a non-interactable button, and none plays when the hover path
        // is empty.
        if (enableHoverSound && button != null && button.interactable && !string.IsNullOrEmpty(hoverSoundPath))
        {
            var audioSys = GetAudioSystem();
            if (audioSys != null)
            {
                audioSys.PlaySoundEffect(hoverSoundPath).Forget();
            }
        }
    }
    
    private void OnDestroy()
    {
        // Checks the same flag as Awake, so the listener is removed only if it was added.
        if (button != null && enableClickSound)
        {
            button.onClick.RemoveListener(OnButtonClick);
        }
    }

    public IArchitecture GetArchitecture() => MainArchitecture.Interface;
}
