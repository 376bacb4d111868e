/*
 * Reacts to three game events by running asynchronous transitions. A player death or an up-stair
 * event ends the run and shows the settle panel over the main scene, while a down-stair event
 * rebuilds the current level in place. Each path locks the player first, then opens the transition
 * panel and awaits its start before changing anything. It awaits the transition's end last, so the
 * changes happen behind the mask. The event handlers start these tasks with Forget, so each
 * handler returns immediately.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using QFramework;

public class LevelSystem : AbstractSystem
{
    protected override void OnInit()
    {
        this.RegisterEvent<PlayerDeathEvent>(OnPlayerDeathEvent);
        this.RegisterEvent<OnDownStairEvent>(OnOnDownStairEvent);
        this.RegisterEvent<OnUpStairEvent>(OnOnUpStairEvent);
    }

    protected override void OnDeinit()
    {
        base.OnDeinit();
        // The same method groups passed to RegisterEvent in OnInit are removed here.
        this.UnRegisterEvent<PlayerDeathEvent>(OnPlayerDeathEvent);
        this.UnRegisterEvent<OnDownStairEvent>(OnOnDownStairEvent);
        this.UnRegisterEvent<OnUpStairEvent>(OnOnUpStairEvent);
    }

    void OnPlayerDeathEvent(PlayerDeathEvent e)
    {
        Lose().Forget();
    }

    void OnOnDownStairEvent(OnDownStairEvent e)
    {
        NextLevel(e).Forget();
    }

    void OnOnUpStairEvent(OnUpStairEvent e)
    {
        Win().Forget();
    }

    async UniTask Lose()
    {
        PlayFailSound();
        this.GetSystem<PlayerSystem>().LockPlayer();
        //遮罩效果
        var transition = await UIBase<TransitionPanel>.Open();
        await transition.StartTransition();
        // The main scene load is started but not awaited, so the settle panel opens while the load
        // is still running.
        SceneManager.LoadSceneAsync("MainScene").ToUniTask().Forget();
        var panel = await UIBase<SettlePanel>.Open();
        // A loss reports a score of zero and no reward list.
        panel.SetData(false, 0, null);
        UIManager.I.Close<GamePanel>();
        await transition.EndTransition();
    }

    async UniTask Win()
    {
        PlayWinSound();
        this.GetSystem<PlayerSystem>().LockPlayer();

        var transition = await UIBase<TransitionPanel>.Open();
        await transition.StartTransition();
        // Score and the collected reward tally are read once the mask is up and passed to the
        // settle panel with the win flag.
        int score = this.GetSystem<ScoreSystem>().GetScore();
        var list = this.GetSystem<ScoreSystem>().rewardDatas;
        SceneManager.LoadSceneAsync("MainScene").ToUniTask().Forget();
        var panel = await UIBase<SettlePanel>.Open();
        panel.SetData(true, score, list);
        UIManager.I.Close<GamePanel>();
        await transition.EndTransition();
    }

    void PlayFailSound()
    {
        // Any exception from fetching the audio system or starting the clip is swallowed, so sound
        // trouble cannot stop the lose sequence.
        try
        {
            AudioSystem audioSystem = this.GetSystem<AudioSystem>();
            if (audioSystem != null)
            {
                audioSystem.PlaySoundEffect("Audio/Fail_Result").Forget();
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// 播放胜利音效
    /// </summary>
    void PlayWinSound()
    {
        // Same pattern as PlayFailSound, with the win clip.
        try
        {
            var audioSystem = this.GetSystem<AudioSystem>();
            if (audioSystem != null)
            {
                audioSystem.PlaySoundEffect("Audio/Win_Result").Forget();
            }
        }
        catch (System.Exception)
        {
        }
    }

    async UniTask NextLevel(OnDownStairEvent e)
    {
        this.GetSystem<PlayerSystem>().LockPlayer();
        var transition = await UIBase<TransitionPanel>.Open();
        await transition.StartTransition();
        // Clears the scratch canvas on the object tagged Drawer before the new level is laid out.
        var drawer = GameObject.FindWithTag("Drawer").GetComponent<ScratchyCardEffect>();
        drawer.ResetCanvas();
        // The player is repositioned before rewards respawn, because reward spawn points are kept
        // away from the player's transform position.
        this.GetSystem<PlayerSystem>().OnDownStair(e);
        this.GetSystem<MonsterSystem>().OnDownStair(e);
        this.GetSystem<RewardSystem>().OnDownStair(e);
        this.GetSystem<StairSystem>().OnDownStair(e);
        // The player is shown again before the mask ends, so it is visible when the transition
        // clears.
        this.GetSystem<PlayerSystem>().UnLockPlayer();
        await transition.EndTransition();
    }
}
