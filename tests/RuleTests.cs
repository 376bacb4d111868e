/*
 * Checks game rules through the architecture's events and systems rather than through input. It
 * covers damage and death, reward counting, the weighted reward pick, spawn distances, closing
 * panels by type or instance, and the transition's progress. The rule tests start a round first,
 * while the panel tests run on the main menu the PlayTest base leaves open.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using QFramework;
using UnityEngine;
using Xunit;

public class RuleTests : PlayTest
{
    static IArchitecture Game => GameArchitecture.Interface;

    void StartRound() => Run("click BtnStart", "frames 70");

    [Fact]
    public void HealthStopsAtZeroAndRewardsCountPerConfig()
    {
        StartRound();
        var score = Game.GetSystem<ScoreSystem>();
        var config = Game.GetModel<ConfigModel>().config;
        int deaths = 0;
        Game.RegisterEvent<PlayerDeathEvent>(e => deaths++);
        // Damage of 5 from 3 hp stops at 0, and the further 1 keeps it there. PlayerDeathEvent is
        // sent for both hits, so deaths reaches 2.
        Game.SendEvent(new PlayerTakeDamageEvent { damage = 5 });
        Game.SendEvent(new PlayerTakeDamageEvent { damage = 1 });
        Assert.Equal(0, score.GetCurrentHp());
        Assert.Equal(2, deaths);

        // Rewards accumulate per config in order of first arrival: config 1 comes first with num
        // 2, then config 0 with num 1. The score adds each config's score once per pick.
        Game.SendEvent(new PlayerGetRewardEvent { rewardConfig = config.rewardConfigs[1] });
        Game.SendEvent(new PlayerGetRewardEvent { rewardConfig = config.rewardConfigs[0] });
        Game.SendEvent(new PlayerGetRewardEvent { rewardConfig = config.rewardConfigs[1] });
        Assert.Equal(2 * config.rewardConfigs[1].score + config.rewardConfigs[0].score, score.GetScore());
        Assert.Equal(new[] { (config.rewardConfigs[1], 2), (config.rewardConfigs[0], 1) },
            score.rewardDatas.Select(d => (d.rewardConfig, d.num)));
    }

    [Fact]
    public void RewardPickFollowsTheRatios()
    {
        StartRound();
        var rewards = Game.GetSystem<RewardSystem>();
        var configs = Game.GetModel<ConfigModel>().config.rewardConfigs;
        // Over 2000 picks, each config should come up about 2000 × ratio / total times, give or
        // take 100, with integer division. For ratios 1 and 3 that allows 400–600 and 1400–1600.
        var picks = Enumerable.Range(0, 2000).Select(i => rewards.GetRewardConfig()).ToList();
        int total = configs.Sum(c => c.ratio);
        foreach (var c in configs)
            Assert.InRange(picks.Count(p => p == c), 2000 * c.ratio / total - 100, 2000 * c.ratio / total + 100);
    }

    [Fact]
    public void SpawnsKeepAwayFromThePlayerUnlessFiftyRollsFail()
    {
        StartRound();
        var player = Game.GetSystem<PlayerSystem>().player.transform.position;
        float Away(GameObject go) => new Vector3(go.transform.position.x - player.x, 0, go.transform.position.z - player.z).magnitude;
        var monsters = Game.GetSystem<MonsterSystem>();
        var rewards = Game.GetSystem<RewardSystem>();
        Assert.All(monsters.GetAllMonsters(), m => Assert.True(Away(m) >= 500));
        Assert.All(rewards.GetAllRewards(), r => Assert.True(Away(r) >= 500));

        var config = Game.GetModel<ConfigModel>().config;
        // A safe distance of 100000 cannot be met, yet respawning still produces three monsters
        // and four rewards.
        config.monsterSafeSpawnDistance = config.rewardSafeSpawnDistance = 100000;
        monsters.RespawnAllMonsters();
        rewards.RespawnAllRewards();
        Run("frames 5");
        Assert.Equal(3, monsters.GetMonsterCount());
        Assert.Equal(4, rewards.GetRewardCount());
    }

    [Fact]
    public void ClosingRemovesByTypeOrInstanceAndShowsOnlyAHiddenTop()
    {
        // Closing a type that is not open must not log an exception, which PlayTest would turn
        // into a failure.
        UIManager.I.Close<TipPanel>();
        Run("click BtnTip", "frames 2");
        UIBase<TipPanel>.Open().Forget();
        Run("frames 2");
        var tip = GameObject.Find("TipPanel(Clone)").GetComponent<TipPanel>();

        // The guide sits below the tip. Closing it by type removes it, and the tip stays shown.
        UIManager.I.Close<GuidePanel>();
        Run("frames 1");
        Assert.False(Active("GuidePanel(Clone)"));
        Assert.True(Active("TipPanel(Clone)"));

        // Closing by instance empties the Popup layer, and the main panel on the Normal layer
        // stays up.
        UIManager.I.Close(tip);
        Run("frames 1");
        Assert.Equal(0, UIManager.I.GetLayer(UILayer.Popup).childCount);
        Assert.True(Active("MainPanel(Clone)"));
    }

    [Fact]
    public void TransitionCoversThenRevealsThenCloses()
    {
        TransitionPanel panel = null;
        bool covered = false;
        // Opens the transition and awaits its cover; covered becomes true only after
        // StartTransition completes.
        async UniTaskVoid Cover()
        {
            panel = await UIBase<TransitionPanel>.Open();
            await panel.StartTransition();
            covered = true;
        }
        Cover().Forget();
        Run("frames 1");
        var material = GameObject.Find("Transition").GetComponent<UnityEngine.UI.Image>().material;
        Run("frames 10");
        // _Progress reads about 0.2 after 11 frames and exactly 0.5 once covered. After
        // EndTransition it reaches about 0.7 within 10 frames, and the panel is closed within 30.
        Assert.Equal(0.2f, material.GetFloat("_Progress"), 2);
        Run("frames 30");
        Assert.True(covered);
        Assert.Equal(0.5f, material.GetFloat("_Progress"));

        panel.EndTransition().Forget();
        Run("frames 10");
        Assert.Equal(0.7f, material.GetFloat("_Progress"), 2);
        Run("frames 20");
        Assert.False(Active("TransitionPanel(Clone)"));
    }
}
