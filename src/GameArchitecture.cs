using QFramework;
using UnityEngine;

/// <summary>
/// One round's architecture. It shares the menus' audio system; the monster, reward and stair
/// systems live on GameObjects of their own in the game scene.
/// </summary>
public class GameArchitecture : Architecture<GameArchitecture>
{
    protected override void Init()
    {
        RegisterModel(new ConfigModel());
        RegisterSystem(MainArchitecture.Interface.GetSystem<AudioSystem>());
        RegisterSystem(new PlayerSystem());
        RegisterSystem(new ScoreSystem());
        RegisterSystem(new LevelSystem());
        RegisterSystem(new GameObject().AddComponent<MonsterSystem>());
        RegisterSystem(new GameObject().AddComponent<RewardSystem>());
        RegisterSystem(new GameObject().AddComponent<StairSystem>());
    }
}
