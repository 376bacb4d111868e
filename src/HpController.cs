/*
 * Shows one of three child images for a health display, chosen by HpState, and can play a timed
 * hurt flash. Awake finds any image reference not set in the Inspector by child name, then starts
 * in Normal.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using System;
using UnityEngine;

/// <summary>
/// 角色血量状态管理器
/// 用于管理角色的血量显示状态
/// </summary>
public class HpController : MonoBehaviour, IController
{
    /// <summary>
    /// 血量状态枚举
    /// </summary>
    public enum HpState
    {
        Normal,     // 正常状态
        Hurt,       // 受伤状态
        Empty       // 空血状态
    }

    [Header("血量状态图片")]
    [SerializeField] private GameObject hpEmpty;
    [SerializeField] private GameObject hpHurt;
    [SerializeField] private GameObject hpNormal;

    [Header("受伤闪烁设置")]
    [SerializeField] private float hurtFlashDuration = 0.3f;

    private HpState currentState;

    private void Awake()
    {
        // 自动获取子物体组件（如果没有手动赋值）
        if (hpEmpty == null)
        {
            // Looks for a child named by this string; if there is none, the field stays null and
            // SetState skips it.
            hpEmpty = transform.Find("HpEmpty")?.gameObject;
        }
        if (hpHurt == null)
        {
            hpHurt = transform.Find("HpHurt")?.gameObject;
        }
        if (hpNormal == null)
        {
            hpNormal = transform.Find("HpNormal")?.gameObject;
        }

        // 初始化为正常状态
        SetState(HpState.Normal);
    }

    /// <summary>
    /// 设置血量状态
    /// </summary>
    /// <param name="state">血量状态枚举值</param>
    public void SetState(HpState state)
    {
        // 检查组件是否还存在
        if (this == null || gameObject == null)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // calls made after destruction return here.
            return;
        }
        
        // Only the image that matches the state is active, and the other two are deactivated; with
        // Hurt, only hpHurt stays visible.
        currentState = state;
        
        if (hpEmpty != null)
        {
            hpEmpty.SetActive(state == HpState.Empty);
        }
        if (hpHurt != null)
        {
            hpHurt.SetActive(state == HpState.Hurt);
        }
        if (hpNormal != null)
        {
            hpNormal.SetActive(state == HpState.Normal);
        }
    }

    /// <summary>
    /// 播放受击动画
    /// </summary>
    public async UniTaskVoid PlayHurtAnimation()
    {
        // After the flash the state moves to Empty, not back to Normal; with the default 0.3 s,
        // the hurt image shows for 0.3 s. If the object is destroyed during the wait, the token
        // cancels, the exception is caught and no state is set.
        try
        {
            // 设置为受伤状态
            SetState(HpState.Hurt);
            
            // 等待受伤闪烁时间
            await UniTask.Delay(TimeSpan.FromSeconds(hurtFlashDuration), cancellationToken: this.GetCancellationTokenOnDestroy());
            
            // 返回空血状态
            SetState(HpState.Empty);
        }
        catch (OperationCanceledException)
        {
            // 如果组件被销毁，取消操作
        }
    }

    public IArchitecture GetArchitecture() => GameArchitecture.Interface;
}
