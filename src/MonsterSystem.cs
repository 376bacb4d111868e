/*
 * Tracks live monster GameObjects in a list, parents them under its own transform and asks a
 * SpawnManager to fill the level. Init must run before other calls: it creates the list, moves the
 * root to a fixed offset and starts spawning without awaiting it. A down-stair event destroys
 * every tracked monster and starts a fresh spawn. Deinit and OnDestroy also destroy and clear the
 * tracked set.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;
using Cysharp.Threading.Tasks;

/// <summary>
/// 怪物系统 - 管理游戏中所有怪物的生成、销毁和状态
/// </summary>
public class MonsterSystem : MonoBehaviour, ISystem
{
    /// <summary>
    /// Serialized so the tracked monsters are visible in the inspector. Init replaces it with a new
    /// empty list.
    /// </summary>
    [SerializeField] private List<GameObject> m_activeMonsters;
    private Transform m_monsterContainer;
    private SpawnManager m_spawnManager;
    public bool Initialized { get; set; }

    public void Init()
    {
        gameObject.name = "MonsterSystemRoot";

        m_activeMonsters = new List<GameObject>();
        m_monsterContainer = gameObject.transform;
        // The root sits 50 units below its parent's origin, and monsters spawned under the
        // container inherit this offset.
        gameObject.transform.localPosition = new Vector3(0, -50, 0);
        // The spawn manager is given this system, so it can reach the container and register
        // monsters through AddMonster.
        m_spawnManager = new SpawnManager(this);

        // 初始化怪物
        InitializeMonsters().Forget();
    }


    public void Deinit()
    {
        ClearAllMonsters();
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
    /// 获取当前玩家位置
    /// </summary>
    public Vector3 GetPlayerPosition()
    {
        return this.GetSystem<PlayerSystem>().player.transform.position;
    }

    private async UniTaskVoid InitializeMonsters()
    {
        // 开始生成怪物
        await m_spawnManager.SpawnAllMonstersAsync();
    }

    /// <summary>
    /// 添加怪物
    /// </summary>
    public void AddMonster(GameObject monster)
    {
        // Null and already tracked objects are ignored, so each monster appears in the list at
        // most once.
        if (monster != null && !m_activeMonsters.Contains(monster))
        {
            m_activeMonsters.Add(monster);
        }
    }

    /// <summary>
    /// 移除怪物
    /// </summary>
    public void RemoveMonster(GameObject monster)
    {
        if (monster != null && m_activeMonsters.Contains(monster))
        {
            m_activeMonsters.Remove(monster);
        }
    }

    /// <summary>
    /// 获取怪物容器
    /// </summary>
    public Transform GetMonsterContainer()
    {
        return m_monsterContainer;
    }

    /// <summary>
    /// 获取当前怪物数量
    /// </summary>
    public int GetMonsterCount()
    {
        return m_activeMonsters.Count;
    }

    /// <summary>
    /// 获取所有怪物
    /// </summary>
    public List<GameObject> GetAllMonsters()
    {
        // Returns a copy, so callers can add or remove monsters while iterating without disturbing
        // the tracked list.
        return new List<GameObject>(m_activeMonsters);
    }

    /// <summary>
    /// 清理所有怪物
    /// </summary>
    public void ClearAllMonsters()
    {
        // 销毁所有怪物
        for (int i = m_activeMonsters.Count - 1; i >= 0; i--)
        {
            // Entries already destroyed elsewhere compare equal to null under Unity's overloaded
            // operator and are skipped. Destroy itself takes effect at the end of the frame.
            if (m_activeMonsters[i] != null)
            {
                Destroy(m_activeMonsters[i]);
            }
        }
        
        m_activeMonsters.Clear();
    }

    public void RespawnAllMonsters()
    {
        ClearAllMonsters();
        // The new spawn is fire-and-forget, so RespawnAllMonsters returns before the monsters
        // exist.
        InitializeMonsters().Forget();
    }

    public void OnDownStair(OnDownStairEvent e)
    {
        RespawnAllMonsters();
    }

    private void OnDestroy()
    {
        ClearAllMonsters();
    }
}
