/*
 * Spawns reward objects from one loaded prefab under its own transform, placing each at a random
 * map point kept away from the player, and tracks them in a list for clearing. Init loads the
 * prefab and spawns rewardNum rewards at once. A down-stair event destroys them and spawns a new
 * set. GetRewardConfig picks a reward config by weighted random choice over the configured ratios.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;
using Cysharp.Threading.Tasks;

/// <summary>
/// 奖励系统 - 管理游戏中所有奖励的生成、销毁和状态
/// </summary>
public class RewardSystem : MonoBehaviour, ISystem
{
    [SerializeField] private List<GameObject> m_activeRewards;
    private Transform m_rewardContainer;
    public bool Initialized { get; set; }
    [SerializeField] private GameObject goRewardPrefab;

    public void Init()
    {
        gameObject.name = "RewardSystemRoot";

        m_activeRewards = new List<GameObject>();
        m_rewardContainer = gameObject.transform;
        // Same 50-unit downward offset as the monster root, so reward local positions are relative
        // to it.
        gameObject.transform.localPosition = new Vector3(0, -50, 0);
        goRewardPrefab = Loader.Load<GameObject>("Prefab/Reward");
        // 初始化奖励
        InitializeRewards();
    }

    public RewardConfig GetRewardConfig()
    {
        var config = this.GetModel<ConfigModel>().config;
        // totalRatio is the sum of every config's ratio. For ratios 2, 3 and 5 it is 10.
        float totalRatio = 0;
        // 计算总概率
        foreach (var rewardConfig in config.rewardConfigs)
        {
            totalRatio += rewardConfig.ratio;
        }

        // 生成随机数
        float randomValue = Random.Range(0, totalRatio);

        // 用于概率累加的临时变量
        int cumulativeProbability = 0;

        // 找到随机数所在的概率区间

        var resultConfig = config.rewardConfigs[0];
        // Each config owns the half-open interval from the running sum to the running sum plus its
        // ratio. With ratios 2, 3 and 5 and a randomValue of 4.2, the intervals are 0 to 2, 2 to 5
        // and 5 to 10, so the second config is chosen. A config with ratio 0 gets an empty
        // interval and is never picked.
        foreach (var rewardConfig in config.rewardConfigs)
        {
            int nextCumulativeProbability =
                cumulativeProbability + rewardConfig.ratio;

            if (randomValue >= cumulativeProbability &&
                randomValue < nextCumulativeProbability)
            {
                resultConfig = rewardConfig;
            }

            // The loop does not break, so it always walks every config and advances the running
            // sum each time.
            cumulativeProbability = nextCumulativeProbability;
        }

        return resultConfig;
    }

    private Vector3 GetPlayerPosition()
    {
        return this.GetSystem<PlayerSystem>().player.transform.position;
    }


    private Vector3 GetSpawnPosition()
    {
        var config = this.GetModel<ConfigModel>().config;
        Vector3 playerPosition = GetPlayerPosition();
        // Up to 50 tries are made to land at least rewardSafeSpawnDistance from the player. After
        // the fiftieth try the last point is returned even if it is too close.
        int maxSpawnAttempts = 50;
        int spawnAttempts = 0;

        Vector3 spawnPosition;
        float xPosition;
        float zPosition;
        float realDist;

        do
        {
            xPosition = Random.Range(config.mapMinX, config.mapMaxX);
            zPosition = Random.Range(config.mapMinZ, config.mapMaxZ);
            // The height comes from monsterSpawnY rather than from the player.
            spawnPosition = new Vector3(xPosition, config.monsterSpawnY, zPosition);
            spawnAttempts++;
            // Y is zeroed on both points so only distance on the XZ plane counts.
            realDist = Vector3.Distance(
                new Vector3(spawnPosition.x, 0, spawnPosition.z),
                new Vector3(playerPosition.x, 0, playerPosition.z));
        } while (realDist < config.rewardSafeSpawnDistance && spawnAttempts < maxSpawnAttempts);

        return spawnPosition;
    }

    public void Deinit()
    {
        ClearAllRewards();
    }

    private IArchitecture m_pArchitecture;

    public IArchitecture GetArchitecture()
    {
        return m_pArchitecture;
    }

    public void SetArchitecture(IArchitecture architecture)
    {
        m_pArchitecture = architecture;
    }

    /// <summary>
    /// 初始化奖励
    /// </summary>
    private void InitializeRewards()
    {
        // 开始生成奖励
        SpawnAllRewards();
    }

    /// <summary>
    /// 生成所有奖励
    /// </summary>
    private void SpawnAllRewards()
    {
        var config = this.GetModel<ConfigModel>().config;

        // A rewardNum of 0 or less spawns nothing.
        for (int i = 0; i < config.rewardNum; i++)
        {
            // Each reward is parented to the container, so ClearAllRewards can find it through the
            // list and it moves with the root.
            var go = Instantiate(this.goRewardPrefab, GetRewardContainer());
            // The position is assigned as local, so it is relative to the container root set 50
            // units down in Init.
            go.transform.localPosition = GetSpawnPosition();
            AddReward(go);
        }
    }

    /// <summary>
    /// 添加奖励
    /// </summary>
    public void AddReward(GameObject reward)
    {
        // Null and already tracked rewards are ignored, so the list holds each reward at most
        // once.
        if (reward != null && !m_activeRewards.Contains(reward))
        {
            m_activeRewards.Add(reward);
        }
    }

    /// <summary>
    /// 移除奖励
    /// </summary>
    public void RemoveReward(GameObject reward)
    {
        if (reward != null && m_activeRewards.Contains(reward))
        {
            // Only removes the entry from tracking; the GameObject itself is not destroyed here.
            m_activeRewards.Remove(reward);
        }
    }

    /// <summary>
    /// 获取奖励容器
    /// </summary>
    public Transform GetRewardContainer()
    {
        return m_rewardContainer;
    }

    /// <summary>
    /// 获取当前奖励数量
    /// </summary>
    public int GetRewardCount()
    {
        return m_activeRewards.Count;
    }

    /// <summary>
    /// 获取所有奖励
    /// </summary>
    public List<GameObject> GetAllRewards()
    {
        // Returns a copy, so callers can change the tracked set while iterating over the result.
        return new List<GameObject>(m_activeRewards);
    }

    /// <summary>
    /// 清理所有奖励
    /// </summary>
    public void ClearAllRewards()
    {
        // 销毁所有奖励
        for (int i = m_activeRewards.Count - 1; i >= 0; i--)
        {
            // Rewards already destroyed elsewhere read as null under Unity's operator and are
            // skipped.
            if (m_activeRewards[i] != null)
            {
                Destroy(m_activeRewards[i]);
            }
        }

        m_activeRewards.Clear();
    }

    public void RespawnAllRewards()
    {
        ClearAllRewards();
        // The respawn reads the config again, so a changed rewardNum or spawn distance applies on
        // the next level.
        InitializeRewards();
    }

    public void OnDownStair(OnDownStairEvent e)
    {
        RespawnAllRewards();
    }

    private void OnDestroy()
    {
        ClearAllRewards();
    }
}
