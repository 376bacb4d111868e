/*
 * Shows the end-of-game result: on a win it displays the score and one item per reward entry, and
 * on a loss it hides both. SetData takes effect only once per Show, so later calls while the panel
 * is open are ignored. Either back button plays a transition tinted with this panel's colours,
 * opens the main menu behind it and then closes this panel.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

public class SettlePanel : UIBase<SettlePanel>
{
    [SerializeField] Button btnBack;
    [SerializeField] Button btnBack2;
    /// <summary> 胜利UI </summary>
    [SerializeField] GameObject winPanel;
    /// <summary> 失败UI </summary>
    [SerializeField] GameObject losePanel;
    /// <summary> 分数文本 </summary>
    [SerializeField] TextMeshProUGUI txtScore;
    /// <summary> 奖励预制体 </summary>
    [SerializeField] GameObject goRewardItemPrefab;
    /// <summary> 奖励节点 </summary>
    [SerializeField] Transform trRewardItemRoot;

    /// <summary>
    /// The three tints passed to the transition when going back.
    /// </summary>
    [SerializeField] Color c1, c2, c3;

    List<RewardItem> rewardItems;

    /// <summary>
    /// Cleared on each Show and set by the first SetData call, which blocks any further SetData
    /// calls until the next Show.
    /// </summary>
    bool isSetData = false;

    private void Awake()
    {
        btnBack.onClick.AddListener(UniTask.UnityAction(OnClickBack));
        btnBack2.onClick.AddListener(UniTask.UnityAction(OnClickBack));
    }

    public override void Show()
    {
        base.Show();
        isSetData = false;
    }

    /// <summary>
    /// 设置界面数据
    /// </summary>
    /// <param name="isWin">是否胜利</param>
    /// <param name="score">分数</param>
    /// <param name="rewardDatas">奖励数据</param>
    public void SetData(bool isWin, int score, List<RewardData> rewardDatas)
    {
        if (!isSetData)
        {
            isSetData = true;
            winPanel.SetActive(isWin);
            losePanel.SetActive(!isWin);

            if (isWin)
            {
                txtScore.gameObject.SetActive(true);
                trRewardItemRoot.gameObject.SetActive(true);

                // The score line reads "Points : 120" for a score of 120.
                txtScore.text = string.Format("Points : {0}", score);

                CreateRewardItem(rewardDatas);
            }
            else
            {
                txtScore.gameObject.SetActive(false);
                trRewardItemRoot.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 创建奖励UI
    /// </summary>
    private void CreateRewardItem(List<RewardData> rewardDatas)
    { 
        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop and every old item is removed.
        for (int i = 0; i < trRewardItemRoot.childCount; i++)
        {
            Destroy(trRewardItemRoot.GetChild(i).gameObject);
        }
        // Creates one item per list entry, in list order.
        foreach (RewardData rewardData in rewardDatas)
        {
            GameObject rewardItemObj = GameObject.Instantiate(goRewardItemPrefab, trRewardItemRoot);
            var rewardItem = rewardItemObj.GetComponent<RewardItem>();
            rewardItem.SetData(rewardData);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(trRewardItemRoot as RectTransform);
    }

    async UniTaskVoid OnClickBack()
    {
        TransitionPanel transition = await UIBase<TransitionPanel>.Open();
        // The transition's Show sets its default tints, so these tints are applied after it has
        // opened.
        transition.SetColor(c1, c2, c3); 
        await transition.StartTransition();
        await UIManager.I.Open<MainPanel>(); 
        await transition.EndTransition();

        Close();
    }
}
