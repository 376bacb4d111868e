/*
 * Runs the main menu: opening it starts the menu music, and its buttons open the guide popup, quit
 * the application or start the game. Starting the game blocks input with a mask, covers the screen
 * with TransitionPanel, loads the game scene, opens GamePanel, reveals it and then closes this
 * menu.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

using UnityEngine.SceneManagement;

public class MainPanel : UIBase<MainPanel>, IController
{
    [SerializeField] Button btnStart;
    [SerializeField] Button btnShowTip;
    [SerializeField] Button btnQuit;
    [SerializeField] GameObject goMask;

    private void Awake()
    {
        btnStart.onClick.AddListener(UniTask.UnityAction(OnClickStart));
        btnShowTip.onClick.AddListener(OnClickShowTip);
        btnQuit.onClick.AddListener(OnClickQuit);
        goMask.SetActive(false);
    }

    public override void Show()
    {
        base.Show();
        PlayMainMenuBGM().Forget();
    }

    
    /// <summary>
    /// Any exception from getting the audio system or switching the music is caught and ignored.
    /// </summary>
    async UniTaskVoid PlayMainMenuBGM()
    {
        
        try
        {
            var audioSystem = this.GetSystem<AudioSystem>();
            if (audioSystem != null)
            {
                 
                 await audioSystem.SetBGM("Audio/BG_inStart_Night_Parade", new BGMTransitioDirectly());
            }
        }
        catch (System.Exception)
        {
            
        }
    }

    void OnClickShowTip()
    {
        // The guide opens as a popup over the menu; the menu stays open.
        UIBase<GuidePanel>.Open().Forget();
    }
    async UniTaskVoid OnClickStart()
    {
        // The mask stays on from the click until the game panel is open, blocking repeat clicks
        // during loading.
        goMask.SetActive(true);
        var transition = await UIBase<TransitionPanel>.Open();
        await transition.StartTransition();
        // The scene loads while the transition covers the screen, so the switch is never visible.
        await SceneManager.LoadSceneAsync("GameScene");
        await UIManager.I.Open<GamePanel>();

        goMask.SetActive(false);
 

        await transition.EndTransition();

        // The menu closes only after the reveal has finished.
        Close();
    }

    void OnClickQuit()
    {
        Application.Quit();
    }

    public IArchitecture GetArchitecture()
    {
        return MainArchitecture.Interface;
    }
}
