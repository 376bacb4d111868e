/*
 * Shows one assigned GameObject while the pointer is over this UI element and hides it otherwise;
 * Awake starts it hidden. If targetImage is null, every handler does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 鼠标悬停时显示对应图片的组件
/// 使用方法：将此脚本挂载到需要悬停效果的按钮上
/// 并将目标图片拖拽到 targetImage 字段中
/// </summary>
public class HoverShowImage : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject targetImage;

    private void Awake()
    {
        // 初始化时隐藏目标图片
        if (targetImage != null)
        {
            targetImage.SetActive(false);
        }
    }

    /// <summary>
    /// 鼠标进入时显示图片
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (targetImage != null)
        {
            targetImage.SetActive(true);
        }
    }

    /// <summary>
    /// 鼠标离开时隐藏图片
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (targetImage != null)
        {
            targetImage.SetActive(false);
        }
    }
}
