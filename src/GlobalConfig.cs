using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Read through ConfigModel. mouseSpeed is a Lerp factor applied on every physics step.
/// bearFlySpeed is multiplied by frame time.
/// </summary>
[CreateAssetMenu(menuName = "SO/GlobalConfig")]
public class GlobalConfig : ScriptableObject
{
    /// <summary>
    /// 血量
    /// </summary>
    public int hp;
    /// <summary>
    /// 速度
    /// </summary>
    public float speed;
    /// <summary>
    /// 鼠标速度
    /// </summary>
    public float mouseSpeed;
    /// <summary>
    /// 鼠标最大距离
    /// </summary>
    public float mouseMaxDistance;
    /// <summary>
    /// 熊飞行速度
    /// </summary>
    public float bearFlySpeed;
    /// <summary>
    /// 上楼梯数量
    /// </summary>
    public int UpStairNum;
    /// <summary>
    /// 下楼梯数量
    /// </summary>
    public int DownStairNum;
    /// <summary>
    /// 玩家重生最小范围
    /// </summary>
    public int playerRespawnRangeX;
    /// <summary>
    /// The other axis of the respawn range, next to playerRespawnRangeX.
    /// </summary>
    public int playerRespawnRangeY;
    /// <summary>
    /// 怪物生成的Y轴高度
    /// </summary>
    [Tooltip("怪物生成的Y轴高度")]
    public float monsterSpawnY;
    /// <summary>
    /// 怪物配置
    /// </summary>
    public List<MonsterConfig> monsterConfigs;
    /// <summary>
    /// 奖励数量
    /// </summary>
    public int rewardNum;
    /// <summary>
    /// 奖励配置
    /// </summary>
    public List<RewardConfig> rewardConfigs;
    
    /// <summary>
    /// Playable area on the X–Z ground plane. The defaults span 3840 by 2160 units, centred on the
    /// origin.
    /// </summary>
    [Header("地图范围配置")]
    /// <summary>
    /// 地图边界 - X轴最小值
    /// </summary>
    [Tooltip("地图X轴最小值")]
    public float mapMinX = -1920f;
    /// <summary>
    /// 地图边界 - X轴最大值
    /// </summary>
    [Tooltip("地图X轴最大值")]
    public float mapMaxX = 1920f;
    /// <summary>
    /// 地图边界 - Z轴最小值
    /// </summary>
    [Tooltip("地图Z轴最小值")]
    public float mapMinZ = -1080f;
    /// <summary>
    /// 地图边界 - Z轴最大值
    /// </summary>
    [Tooltip("地图Z轴最大值")]
    public float mapMaxZ = 1080f;
    
    /// <summary>
    /// Distances are in the same world units as the map bounds above.
    /// </summary>
    [Header("怪物生成配置")]
    /// <summary>
    /// 怪物生成时距离玩家的最小安全距离
    /// </summary>
    [Tooltip("怪物生成时距离玩家的最小安全距离")]
    public float monsterSafeSpawnDistance = 500f;
    
    /// <summary>
    /// 奖励生成时距离玩家的最小安全距离
    /// </summary>
    public float rewardSafeSpawnDistance = 500f;
    
    /// <summary>
    /// Minimum stair spawn distances from the player, in map units.
    /// </summary>
    [Header("楼梯配置")]
    /// <summary>
    /// 上楼梯生成时距离玩家的最小距离
    /// </summary>
    [Tooltip("上楼梯生成时距离玩家的最小距离")]
    public float upStairSpawnDistance = 800f;
    /// <summary>
    /// 下楼梯生成时距离玩家的最小距离
    /// </summary>
    [Tooltip("下楼梯生成时距离玩家的最小距离")]
    public float downStairSpawnDistance = 600f;
}
