/*
 * Opens a reward on the first trigger contact with a Player-tagged collider and plays a random
 * treasure sound. It then shows the icon of the config that RewardSystem supplies. After 1.4 s it
 * sends PlayerGetRewardEvent, removes itself from RewardSystem and destroys its object. isTrigger
 * makes sure this runs once.
 */
using QFramework;
using UnityEngine;
using Cysharp.Threading.Tasks;

public class RewardController : MonoBehaviour, IController
{
    [SerializeField]
    private Animator anim;
    
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    private bool isTrigger;

    void Awake()
    {
        isTrigger = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isTrigger&&other.CompareTag("Player"))
        {
            // 播放随机藏宝区域碰撞音效
            PlayRandomTreasureSound();
            PlayerGetReward().Forget();
        }
    }

    private async UniTask PlayerGetReward()
    {
        // Set before any await, so contacts during the delay are ignored.
        isTrigger = true;
        anim.SetTrigger("Open");
        var config = this.GetSystem<RewardSystem>().GetRewardConfig();
        // With no config, the chest stays open, is never removed or destroyed, and never fires
        // again.
        if (config != null)
        {
            spriteRenderer.sprite = config.icon;
            // Destroying the object cancels this wait, and then no event is sent and no removal
            // happens.
            await UniTask.Delay(1400,cancellationToken:this.GetCancellationTokenOnDestroy());
           this.SendEvent<PlayerGetRewardEvent>(new PlayerGetRewardEvent
            {
                rewardConfig = config
            });
            this.GetSystem<RewardSystem>().RemoveReward(gameObject);
            GameObject.Destroy(gameObject);
        }
        
    }
    
    /// <summary>
    /// 播放随机藏宝区域碰撞音效
    /// </summary>
    private void PlayRandomTreasureSound()
    {
        try
        {
            var audioSystem = this.GetSystem<AudioSystem>();
            if (audioSystem != null)
            {
                int randomIndex = Random.Range(2, 4); // Random.Range(2, 4) 返回 2 或 3，左闭右开
                string audioPath = $"Audio/Find_Treasure{randomIndex}";
                audioSystem.PlaySoundEffect(audioPath).Forget();
            }
        }
        catch (System.Exception)
        {
            // 游戏可以在没有音效的情况下继续运行
        }
    }

    public IArchitecture GetArchitecture()
    {
        return GameArchitecture.Interface;
    }
}
