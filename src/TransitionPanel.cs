/*
 * Drives a full-screen shader transition through the "_Progress" value on the image's material.
 * StartTransition raises the value from 0 to 0.5 to cover the screen, and EndTransition raises it
 * from 0.5 to 1 to uncover it and then closes the panel. Callers await StartTransition, change
 * scenes or panels, then await EndTransition.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Unity.Mathematics;

[UI("", UILayer.Top)]
public class TransitionPanel : UIBase<TransitionPanel>
{
    [SerializeField] Image imgTransition;
    [SerializeField] float speed;

    /// <summary>
    /// The default tints, which Show applies each time the panel opens.
    /// </summary>
    [SerializeField] Color c1, c2, c3;

    Material material;

    bool bStartTransition;
    bool bEndTransition;

    float progress;


    private void Awake()
    {
        material = imgTransition.material;
    }

    public override void Show()
    {
        base.Show();

        bStartTransition = false;
        bEndTransition = false;
        progress = 0;
        SetProgress();

        SetColor(c1, c2, c3);
    }

    private void Update()
    {
        if (bStartTransition)
        {
            // With speed 1, the cover phase takes half a second, and the clamp holds the value at
            // 0.5 until EndTransition is called.
            progress = math.clamp(progress + Time.deltaTime * speed, 0f, 0.5f);
        }
        else if (bEndTransition)
        {
            // The lower bound of 0.5 means the end phase never starts below the covered point.
            progress = math.clamp(progress + Time.deltaTime * speed, 0.5f, 1f);
        }

        SetProgress();
    }

    void SetProgress()
    {
        material.SetFloat("_Progress", progress);
    }

    public void SetColor(Color c1, Color c2, Color c3)
    {
        material.SetColor("_Tint1", c1);
        material.SetColor("_Tint2", c2);
        material.SetColor("_Tint3", c3);
    }

    public async UniTask StartTransition()
    {
        bStartTransition = true;
        bEndTransition = false;

        // The small tolerance ends the wait once the clamp has settled the value at 0.5.
        await UniTask.WaitUntil(() => math.abs(progress - 0.5f) < 0.0001f);
    }

    public async UniTask EndTransition()
    {
        bStartTransition = false;
        bEndTransition = true;

        await UniTask.WaitUntil(() => math.abs(progress - 1f) < 0.0001f);

        // The panel closes itself once the screen is uncovered, so callers do not close it.
        Close();
    }
}
