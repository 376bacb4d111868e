/*
 * Keeps the player's hit points, the score and a per-config tally of collected rewards, all
 * updated from events. A reward event adds the config's score and either increments or creates a
 * tally entry. A damage event lowers hit points, clamps them at zero and sends a death event
 * whenever hit points are zero after the hit.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;

public class ScoreSystem : AbstractSystem
{
    private int m_currentHp;
    private int m_maxHp;
    private int m_score;

    protected override void OnInit()
    {
        var config = this.GetModel<ConfigModel>().config;
        m_maxHp = config.hp;
        // The run starts at full hit points taken from the config, with a score of zero.
        m_currentHp = m_maxHp;
        m_score = 0;

        this.RegisterEvent<PlayerGetRewardEvent>(OnPlayerGetRewardEvent);
        this.RegisterEvent<PlayerTakeDamageEvent>(OnPlayerTakeDamage);
    }

    protected override void OnDeinit()
    {
        base.OnDeinit();
        this.UnRegisterEvent<PlayerGetRewardEvent>(OnPlayerGetRewardEvent);
        this.UnRegisterEvent<PlayerTakeDamageEvent>(OnPlayerTakeDamage);
    }

    /// <summary>
    /// The level system reads this list on a win to fill the settle panel. This class adds entries
    /// but never clears them.
    /// </summary>
    public List<RewardData> rewardDatas = new List<RewardData>();

    void OnPlayerGetRewardEvent(PlayerGetRewardEvent e)
    {
        Debug.Log("OnPlayerGetRewardEvent");
        m_score += e.rewardConfig.score;
        bool found = false;
        for (int i = 0; i < rewardDatas.Count; i++)
        {
            RewardData data = rewardDatas[i];
            // Entries are matched on rewardConfig with ==, so each config has at most one tally
            // entry.
            if (data.rewardConfig == e.rewardConfig)
            {
                data.num++; // 修改副本
                // The changed element is stored back at index i, so the new count is kept in the
                // list.
                rewardDatas[i] = data; // 写回列表
                found = true;
                Debug.Log($"增加奖励数量: {e.rewardConfig.name}, 新数量: {data.num}");
                break;
            }
        }

        if (!found)
        {
            // 新奖励类型，添加新记录
            rewardDatas.Add(new RewardData()
            {
                rewardConfig = e.rewardConfig,
                num = 1
            });
            Debug.Log($"添加新奖励: {e.rewardConfig.name}, 数量: 1");
        }
    }

    void OnPlayerTakeDamage(PlayerTakeDamageEvent e)
    {
        m_currentHp -= e.damage;

        // Clamping first keeps both the log and GetCurrentHp from showing a negative value. For
        // example, 3 hit points hit for 5 becomes 0, not -2.
        if (m_currentHp < 0)
        {
            m_currentHp = 0;
        }

        Debug.Log($"玩家受到 {e.damage} 点伤害，当前血量: {m_currentHp}/{m_maxHp}");

        // A further hit at zero sends the death event again.
        if (m_currentHp <= 0)
        {
            Debug.Log("玩家死亡！");
            this.SendEvent<PlayerDeathEvent>();
        }
    }

    public int GetCurrentHp()
    {
        return m_currentHp;
    }

    public int GetMaxHp()
    {
        return m_maxHp;
    }
    
    public int GetScore()
    {
        return m_score;
    }
}
