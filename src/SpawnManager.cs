using QFramework;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Places each MonsterConfig's monsters at random map points away from the player, one a frame.
/// </summary>
public class SpawnManager
{
    private readonly MonsterSystem m_monsterSystem;

    public SpawnManager(MonsterSystem monsterSystem)
    {
        m_monsterSystem = monsterSystem;
    }

    public async UniTask SpawnAllMonstersAsync()
    {
        var config = m_monsterSystem.GetModel<ConfigModel>().config;
        foreach (var monsterConfig in config.monsterConfigs)
        {
            for (int i = 0; i < monsterConfig.monsterNum; i++)
            {
                var go = Loader.Instantiate("Prefab/Monster", m_monsterSystem.GetMonsterContainer());
                go.transform.localPosition = GetSpawnPosition(config);
                go.GetComponent<MonsterController>().Initialize(monsterConfig);
                m_monsterSystem.AddMonster(go);
                await UniTask.Yield();
            }
        }
    }

    /// <summary>
    /// Rerolls until the spot is at least monsterSafeSpawnDistance from the player on the XZ
    /// plane; after 50 tries the last roll is kept.
    /// </summary>
    private Vector3 GetSpawnPosition(GlobalConfig config)
    {
        Vector3 playerPosition = m_monsterSystem.GetPlayerPosition();
        int spawnAttempts = 0;
        Vector3 spawnPosition;
        float realDist;

        do
        {
            spawnPosition = new Vector3(Random.Range(config.mapMinX, config.mapMaxX), config.monsterSpawnY,
                Random.Range(config.mapMinZ, config.mapMaxZ));
            spawnAttempts++;
            realDist = Vector3.Distance(new Vector3(spawnPosition.x, 0, spawnPosition.z),
                new Vector3(playerPosition.x, 0, playerPosition.z));
        } while (realDist < config.monsterSafeSpawnDistance && spawnAttempts < 50);

        return spawnPosition;
    }
}
