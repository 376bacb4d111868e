/*
 * Spawns up-stair and down-stair objects from two loaded prefabs under its own root, each at a
 * random map point kept a configured distance from the player, and tracks them in two lists. Init
 * creates the lists, offsets the root, loads the prefabs and spawns the stairs. A down-stair event
 * destroys all stairs and spawns a new set. Each spawned object gets a Stair component set to its
 * stair type, and the component is added if the prefab lacks one.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;
using Cysharp.Threading.Tasks;

/// <summary>
/// 楼梯系统 - 管理游戏中所有楼梯的生成、销毁和状态
/// </summary>
public class StairSystem : MonoBehaviour, ISystem
{
    private List<GameObject> m_upStairs;
    private List<GameObject> m_downStairs;
    private Transform m_stairContainer;
    private GameObject m_upStairPrefab;
    private GameObject m_downStairPrefab;
    public bool Initialized { get; set; }

    public void Init()
    {
        m_upStairs = new List<GameObject>();
        m_downStairs = new List<GameObject>();
        gameObject.name = "StairSystemRoot";
        m_stairContainer = gameObject.transform;
        // The root sits 45 units down, 5 units above the monster and reward roots at -50.
        gameObject.transform.localPosition = new Vector3(0, -45, 0);
        // The prefabs are loaded once here and reused by every respawn.
        m_upStairPrefab = Loader.Load<GameObject>("Prefab/UpStair");
        m_downStairPrefab = Loader.Load<GameObject>("Prefab/DownStair");
        
        
        // 初始化楼梯
        InitializeStairs();
    }


    public void Deinit()
    {
        ClearAllStairs();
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
    /// 初始化楼梯系统
    /// </summary>
    private void InitializeStairs()
    {
        // 生成楼梯
        SpawnStairs();
    }


    /// <summary>
    /// 生成楼梯
    /// </summary>
    private void SpawnStairs()
    {
        var config = this.GetModel<ConfigModel>().config;

        // 生成上楼梯
        if (m_upStairPrefab != null)
        {
            // An UpStairNum of zero or less spawns no up stairs.
            for (int i = 0; i < config.UpStairNum; i++)
            {
                GameObject upStairGo = GameObject.Instantiate(
                    m_upStairPrefab,
                    m_stairContainer);

                // Every clone gets the same name, so name lookups cannot tell two up stairs apart.
                upStairGo.name = "UpStair";

                // 添加Stair脚本
                Stair upStair = upStairGo.GetComponent<Stair>();
                // Stair is reused when the prefab already carries one, so each object ends up with
                // a single Stair component.
                if (upStair == null)
                {
                    upStair = upStairGo.AddComponent<Stair>();
                }

                // 初始化为上楼梯
                upStair.Initialize(StairType.UpStair);

                // 设置位置
                upStairGo.transform.localPosition = GetUpStairSpawnPosition();
                // Rotated 90 degrees about X and scaled 100 by 100 by 1000 in local space. The
                // down stairs below use the same transform values.
                upStairGo.transform.localRotation = Quaternion.Euler(90, 0, 0);
                upStairGo.transform.localScale = new Vector3(100, 100, 1000);

                m_upStairs.Add(upStairGo);
            }
        }

        // 生成下楼梯
        if (m_downStairPrefab != null)
        {
            // A DownStairNum of zero or less spawns no down stairs.
            for (int i = 0; i < config.DownStairNum; i++)
            {
                GameObject downStairGo = GameObject.Instantiate(
                    m_downStairPrefab,
                    m_stairContainer);

                downStairGo.name = "DownStair";

                // 添加Stair脚本
                Stair downStair = downStairGo.GetComponent<Stair>();
                if (downStair == null)
                {
                    downStair = downStairGo.AddComponent<Stair>();
                }

                // 初始化为下楼梯
                downStair.Initialize(StairType.DownStair);

                // 设置位置
                downStairGo.transform.localPosition = GetDownStairSpawnPosition();
                downStairGo.transform.localRotation = Quaternion.Euler(90, 0, 0);
                downStairGo.transform.localScale = new Vector3(100, 100, 1000);
                // Tracked separately from up stairs, so ClearAllStairs destroys both lists.
                m_downStairs.Add(downStairGo);
            }
        }
    }

    /// <summary>
    /// 获取上楼梯生成位置（远离玩家）
    /// </summary>
    private Vector3 GetUpStairSpawnPosition()
    {
        var config = this.GetModel<ConfigModel>().config;
        Vector3 playerPosition = GetPlayerPosition();
        // Up to 50 tries are made. If every try lands within upStairSpawnDistance of the player on
        // the XZ plane, the fiftieth point is used anyway.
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
            // Stairs reuse monsterSpawnY as their local height, the same height setting used for
            // rewards.
            spawnPosition = new Vector3(xPosition, config.monsterSpawnY, zPosition);
            spawnAttempts++;
            // Y is zeroed on both points so only horizontal distance is measured.
            realDist = Vector3.Distance(
                new Vector3(spawnPosition.x, 0, spawnPosition.z),
                new Vector3(playerPosition.x, 0, playerPosition.z));
        } while (realDist < config.upStairSpawnDistance && spawnAttempts < maxSpawnAttempts);

        return spawnPosition;
    }

    /// <summary>
    /// 获取下楼梯生成位置（远离玩家）
    /// </summary>
    private Vector3 GetDownStairSpawnPosition()
    {
        // Same sampling as the up-stair position, with downStairSpawnDistance as the minimum
        // horizontal distance.
        var config = this.GetModel<ConfigModel>().config;
        Vector3 playerPosition = GetPlayerPosition();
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
            spawnPosition = new Vector3(xPosition, config.monsterSpawnY, zPosition);
            spawnAttempts++;
            realDist = Vector3.Distance(
                new Vector3(spawnPosition.x, 0, spawnPosition.z),
                new Vector3(playerPosition.x, 0, playerPosition.z));
        } while (realDist < config.downStairSpawnDistance && spawnAttempts < maxSpawnAttempts);

        return spawnPosition;
    }

    /// <summary>
    /// 获取当前玩家位置
    /// </summary>
    private Vector3 GetPlayerPosition()
    {
        // The player is found by tag first and then by name, instead of through PlayerSystem's
        // reference. Both lookups return only active objects.
        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            return player.transform.position;
        }

        player = GameObject.Find("Player");
        if (player != null)
        {
            return player.transform.position;
        }

        // With no player found, spawn distances are measured from the world origin.
        return Vector3.zero;
    }

    /// <summary>
    /// 获取楼梯容器
    /// </summary>
    public Transform GetStairContainer()
    {
        return m_stairContainer;
    }

    /// <summary>
    /// 清理所有楼梯
    /// </summary>
    public void ClearAllStairs()
    {
        // The null checks allow clearing before Init has created the lists, for example when
        // OnDestroy runs on a root that was never initialized.
        if (m_upStairs != null)
        {
            foreach (var stair in m_upStairs)
            {
                Destroy(stair);
            }

            // Both lists are emptied after the Destroy calls, so a respawn starts from empty
            // tracking even though the objects vanish only at the end of the frame.
            m_upStairs.Clear();
        }

        if (m_downStairs != null)
        {
            foreach (var stair in m_downStairs)
            {
                Destroy(stair);
            }

            m_downStairs.Clear();
        }
    }

    public void RespawnAllStairs()
    {
        ClearAllStairs();
        // InitializeStairs uses the prefabs and container set in Init, so Init must have run
        // before a respawn.
        InitializeStairs();
    }

    public void OnDownStair(OnDownStairEvent e)
    {
        RespawnAllStairs();
    }

    private void OnDestroy()
    {
        ClearAllStairs();
    }
}
