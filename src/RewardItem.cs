/*
 * Shows one reward as its config's icon and an "x" count, so num 3 displays "x3".
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RewardItem : MonoBehaviour
{
    [SerializeField] Image itemIcon;
    [SerializeField] TextMeshProUGUI txtNum;
    RewardData rewardData;

    public void SetData(RewardData data)
    {
        rewardData = data;

        itemIcon.sprite = data.rewardConfig.icon;
        txtNum.text=string.Format("x{0}",rewardData.num);
    }
}
