using UnityEngine;

/// <summary>
/// UI层级枚举
/// <remarks>
/// 层级结构说明：
/// - Background: 背景层，最底层，用于显示游戏背景
/// - Scene: 场景层，位于背景层之上，用于显示场景相关UI
/// - Normal: 常规层，用于显示普通游戏UI元素
/// - Popup: 弹窗层，用于显示弹窗类UI
/// - Top: 顶层，最顶层，用于显示全局提示、加载界面等
/// </remarks>
/// </summary>
public enum UILayer
{
    
    /// <summary>
    /// 无层级
    /// </summary>
    None,

    /// <summary>
    /// 背景层（最底层）
    /// </summary>
    Background,

    /// <summary>
    /// 场景层
    /// </summary>
    Scene,

    /// <summary>
    /// 常规UI层
    /// </summary>
    Normal,

    /// <summary>
    /// 弹窗层
    /// </summary>
    Popup,

    /// <summary>
    /// 顶层（加载、全局提示等）
    /// </summary>
    Top

}
