/*
 * Runs the in-game HUD: it builds one HP icon per point of max HP, shows the score and lists
 * collected rewards. It reads all of these from ScoreSystem. Player damage and reward events drive
 * the updates: damage plays a hurt animation on one HP icon, and each reward eases the score text
 * toward the new total and creates or refreshes that reward's icon. The back button covers the
 * screen with a transition, loads the main scene, opens the main menu, reveals it and then closes
 * this panel.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using DG.Tweening;


public class GamePanel : UIBase<GamePanel>, IController
{




    /// <summary>
    /// Kept hidden except while the back transition runs.
    /// </summary>
    [SerializeField] Button btnBack;
    [SerializeField] GameObject goMask;

    /// <summary> 血量容器 </summary>
    [SerializeField] Transform hpContainer;
    /// <summary> 奖励道具预制体 </summary>
    [SerializeField] GameObject goRewardItemPrefab;
    /// <summary> 奖励道具容器 </summary>
    [SerializeField] Transform rewardsContainer;

    
    [SerializeField] Text txtScore;

    
    /// <summary>
    /// Holds one controller per point of max HP, created in LoadHpPrefabs; a controller's index is
    /// the HP value it stands for.
    /// </summary>
    HpController[] hpControllers;
    ScoreSystem scoreSystem;
    /// <summary>
    /// The score currently on screen, which the next score animation starts from.
    /// </summary>
    int currentDisplayScore = 0;
    bool isAnimatingScore = false;
    /// <summary>
    /// Each PlayScoreAnimation call takes a new id, and a running loop stops as soon as its id is
    /// no longer the latest.
    /// </summary>
    int scoreAnimationId = 0;

    private void Awake()
    {
        // UniTask.UnityAction lets the async back handler be registered as a plain button
        // listener.
        btnBack.onClick.AddListener(UniTask.UnityAction(OnClickBack));
        goMask.SetActive(false);

        
        // This must be set before LoadHpPrefabs and the event handlers run, because they all read
        // HP, score and rewards from it.
        scoreSystem = this.GetSystem<ScoreSystem>();

        
        UpdateScoreText(0);

        
        LoadHpPrefabs();

        
        // Both subscriptions are removed when this GameObject is destroyed, so no handler runs on
        // a destroyed panel.
        this.RegisterEvent<PlayerTakeDamageEvent>(OnPlayerTakeDamage)
            .UnRegisterWhenGameObjectDestroyed(gameObject);
        this.RegisterEvent<PlayerGetRewardEvent>(OnPlayerGetReward)
            .UnRegisterWhenGameObjectDestroyed(gameObject);

        
    }

    public override void Show()
    {
        base.Show();

        
        PlayGameBGM();
    }

    
    void PlayGameBGM()
    {
        
        // Any exception from getting the audio system or starting the music is caught and ignored,
        // so Show still completes.
        try
        {
            var audioSystem = this.GetSystem<AudioSystem>();
            if (audioSystem != null)
            {
                
                // Forget starts the music without making Show wait for it.
                audioSystem.SetBGM("Audio/BG_inGame1_Monster_Lurking_Underwater", new BGMTransitioDirectly()).Forget();
            }
        }
        catch (System.Exception)
        {
            
        }
    }

    async UniTaskVoid OnClickBack()
    {
        // The mask is on only while the transition is covering the screen.
        goMask.SetActive(true);
        var transition = await UIBase<TransitionPanel>.Open();
        await transition.StartTransition();
        goMask.SetActive(false);

        // The main scene loads behind the covered screen, and MainPanel opens before EndTransition
        // reveals it.
        await SceneManager.LoadSceneAsync("MainScene");
        await UIBase<MainPanel>.Open();

        await transition.EndTransition();

        // This panel closes only after the reveal has finished.
        Close();
    }

    /// <summary>
    /// 加载血量预制体
    /// </summary>
    void LoadHpPrefabs()
    {
        // The max HP value gives the number of icons; if it is zero or less, the loop creates
        // none.
        int maxHp = scoreSystem.GetMaxHp(); // 获取最大血量
        hpControllers = new HpController[maxHp];

        for (int i = 0; i < maxHp; i++)
        {
            GameObject hpObj = Loader.Instantiate("Prefab/Hp", hpContainer);

            hpControllers[i] = hpObj.GetComponent<HpController>();
            if (hpControllers[i] == null)
            {
                // If the Hp prefab has no HpController, one is added, so every slot in the array
                // has a controller.
                hpControllers[i] = hpObj.AddComponent<HpController>();
            }

            // 初始化所有血量为正常状态
            hpControllers[i].SetState(HpController.HpState.Normal);
        }
    }

    
    /// <summary>
    /// Plays the hurt animation on the icon whose index equals the current HP; with 3 icons and
    /// current HP 2, index 2 (the third icon) plays.
    /// </summary>
    void OnPlayerTakeDamage(PlayerTakeDamageEvent e)
    {
        // 播放当前血量对应的受伤动画
        int currentHp = scoreSystem.GetCurrentHp();
        // An HP value of 3 or more with 3 icons, or a negative value, animates nothing.
        if (currentHp >= 0 && currentHp < hpControllers.Length)
        {
            hpControllers[currentHp].PlayHurtAnimation().Forget();
        }
    }

    void OnPlayerGetReward(PlayerGetRewardEvent e)
    {
        
        // The total is read from ScoreSystem rather than from the event, and the animation moves
        // the display toward it.
        int currentScore = scoreSystem.GetScore();
        PlayScoreAnimation(currentScore).Forget();

        
        if (rewardsContainer != null && e.rewardConfig != null)
        {
            
            // The first reward of a config creates an item showing x1; later rewards of that
            // config update the same item with the count from ScoreSystem.
            if (rewardItemDict.ContainsKey(e.rewardConfig))
            {
                
                var existingItem = rewardItemDict[e.rewardConfig];
                int currentNum = GetRewardNum(e.rewardConfig);
                var existingRewardData = new RewardData
                {
                    rewardConfig = e.rewardConfig,
                    num = currentNum
                };
                existingItem.SetData(existingRewardData);
            }
            else
            {
                
                GameObject rewardItemObj = Instantiate(goRewardItemPrefab, rewardsContainer);
                var rewardItem = rewardItemObj.GetComponent<RewardItem>();
                if (rewardItem != null)
                {
                    var rewardData = new RewardData { rewardConfig = e.rewardConfig, num = 1 };
                    rewardItem.SetData(rewardData);
                    
                    rewardItemDict.Add(e.rewardConfig, rewardItem);

                    
                    // Rebuilds the container layout now, so the new item is placed in this frame.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(rewardsContainer as RectTransform);
                }
            }
        }
    }
    /// <summary>
    /// Maps each RewardConfig to the one item that displays it.
    /// </summary>
    Dictionary<RewardConfig, RewardItem> rewardItemDict = new Dictionary<RewardConfig, RewardItem>();
    /// <summary>
    /// 获取奖励的当前数量
    /// </summary>
    int GetRewardNum(RewardConfig config)
    {
        // Returns the num of the first entry in ScoreSystem's reward list whose config equals the
        // given one, or 1 if none matches.
        foreach (var rewardData in scoreSystem.rewardDatas)
        {
            if (rewardData.rewardConfig == config)
            {
                return rewardData.num;
            }
        }
        return 1;
    }

    /// <summary>
    /// 播放分数累加动画
    /// <param name="targetScore">目标分数</param>
    /// </summary>
    private async UniTaskVoid PlayScoreAnimation(int targetScore)
    {
        // A new target stops the running loop, and the one-frame yield lets that loop see the flag
        // and exit before this one starts from the score it reached. Only the latest call keeps
        // animating, so targets that arrive in the same frame leave the last one on screen.
        int animationId = ++scoreAnimationId;
        if (isAnimatingScore)
        {
            // 如果正在播放动画，停止当前动画
            isAnimatingScore = false;
            await UniTask.Yield();
        }

        isAnimatingScore = true;
        int startScore = currentDisplayScore;
        float animationDuration = 0.5f; 
        float elapsedTime = 0f;

        // The loop ends when 0.5 s have passed, when a newer call takes over, or when the flag is
        // cleared.
        while (elapsedTime < animationDuration && isAnimatingScore && animationId == scoreAnimationId)
        {
            elapsedTime += Time.deltaTime;

            // 使用ease-out曲线
            float progress = elapsedTime / animationDuration;
            // Ease-out: at 0.25 s the progress is 0.5 and the eased value is 1 - 0.25 = 0.75, so
            // going from 0 to 100 shows 75.
            float easedProgress = 1f - (1f - progress) * (1f - progress); // ease-out二次方程

            // 计算当前应该显示的分数
            int displayScore = (int)Mathf.Lerp(startScore, targetScore, easedProgress);

            currentDisplayScore = displayScore;
            UpdateScoreText(displayScore);

            await UniTask.Yield();
        }

        // 确保最终分数正确
        if (isAnimatingScore && animationId == scoreAnimationId)
        {
            currentDisplayScore = targetScore;
            UpdateScoreText(targetScore);
            isAnimatingScore = false;
        }
    }

    
    void UpdateScoreText(int score)
    {
        if (txtScore != null)
        {
            txtScore.text = score.ToString();
        }
    }
    private void OnDestroy()
    {
        // Destroying this panel deinitialises the whole game architecture.
        GameArchitecture.Interface.Deinit();
    }

    /// <summary>
    /// The GetSystem and RegisterEvent extension calls in this class resolve against
    /// GameArchitecture through this method.
    /// </summary>
    public IArchitecture GetArchitecture()
    {
        return GameArchitecture.Interface;
    }
}
