/*
 * Asset with one monster type's settings: spawn count, wander speed range, and dash and wander
 * timings. Interval and duration values come in min–max pairs, and the random values are taken
 * between them. The inspector limits dashDirectionMaxOffset to 0–90 degrees through Range.
 * wanderRadius and the direction change interval set how far and how often wandering turns.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SO/MonsterConfig")]
public class MonsterConfig : ScriptableObject
{
    [Header("怪物数量")]
    public int monsterNum;
    /// <summary>
    /// 游荡速度
    /// </summary>
    [Header("游荡速度")]
    public float monsterMinSpeed;
    /// <summary>
    /// Upper end of the wander speed range that starts at monsterMinSpeed.
    /// </summary>
    public float monsterMaxSpeed;
    
    [Header("冲刺配置")]
    /// <summary>
    /// 冲刺速度（固定）
    /// </summary>
    [Tooltip("冲刺速度（固定值）")]
    public float dashSpeed = 20f;
    /// <summary>
    /// 冲刺间隔时间（随机范围）
    /// </summary>
    [Tooltip("冲刺间隔时间最小值（秒）")]
    public float dashIntervalMin = 4f;
    /// <summary>
    /// Upper end of the dash interval range that starts at dashIntervalMin.
    /// </summary>
    [Tooltip("冲刺间隔时间最大值（秒）")]
    public float dashIntervalMax = 6f;
    /// <summary>
    /// 冲刺持续时间（随机范围）
    /// </summary>
    [Tooltip("每次冲刺持续时间最小值（秒）")]
    public float dashDurationMin = 1f;
    /// <summary>
    /// Upper end of the dash duration range that starts at dashDurationMin.
    /// </summary>
    [Tooltip("每次冲刺持续时间最大值（秒）")]
    public float dashDurationMax = 3f;
    /// <summary>
    /// 冲刺方向偏移范围（度）
    /// </summary>
    [Tooltip("冲刺方向最大偏移角度（度）")]
    [Range(0f, 90f)]
    public float dashDirectionMaxOffset = 30f;
    
    [Header("游荡配置")]
    /// <summary>
    /// 游荡方向改变间隔
    /// </summary>
    [Tooltip("游荡方向改变间隔（秒）")]
    public float wanderDirectionChangeInterval = 3f;
    /// <summary>
    /// 游荡范围半径（基于怪物自身移动方向）
    /// </summary>
    [Tooltip("游荡范围半径")]
    public float wanderRadius = 50f;
}
