/*
 * Shows a paged guide that displays one sprite from a serialized list at a time, with a
 * "page/total" label. Left and right buttons move through the pages, and each button is hidden at
 * its end of the list. Every Show restarts the guide at the first page.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using UnityEngine;
using UnityEngine.UI;


[UI("", UILayer.Popup)]
public class GuidePanel:UIBase<GuidePanel>, IController
{
    [SerializeField] Button btnLeft;
    [SerializeField] Button btnRight;
    [SerializeField] Button btnClose;
    [SerializeField] Image imgGuide;
    [SerializeField] Text txtPageNumber;
    /// <summary>
    /// The pages in display order; when the list is empty, nothing is shown or changed.
    /// </summary>
    [SerializeField] Sprite[] guideSprites;

    int currentIndex = 0;

    private void Awake()
    {
        btnLeft.onClick.AddListener(OnClickLeft);
        btnRight.onClick.AddListener(OnClickRight);
        btnClose.onClick.AddListener(OnClickClose);
    }

    public override void Show()
    {
        base.Show();
        LoadGuideImages().Forget();
    }


    async UniTaskVoid LoadGuideImages()
    {
        // Every time the guide opens, it resets to the first page.
        currentIndex = 0;
        UpdateGuideImage();
    }

    void UpdateGuideImage()
    {
        // With no sprites, the image, label and buttons stay as they were.
        if (guideSprites == null || guideSprites.Length == 0)
            return;
        imgGuide.sprite = guideSprites[currentIndex];

        if (txtPageNumber != null)
        {
            // The label counts from one, so index 2 of 5 sprites shows "3/5".
            txtPageNumber.text = $"{currentIndex + 1}/{guideSprites.Length}";
        }

        // The left button appears only after the first page, and the right button only before the
        // last.
        btnLeft.gameObject.SetActive(currentIndex > 0);

        btnRight.gameObject.SetActive(currentIndex < guideSprites.Length - 1);
    }

    void OnClickLeft()
    {
        if (currentIndex > 0)
        {
            currentIndex--;
            UpdateGuideImage();
        }
    }

    void OnClickRight()
    {
        if (currentIndex < guideSprites.Length - 1)
        {
            currentIndex++;
            UpdateGuideImage();
        }
    }

    void OnClickClose()
    {
        Close();
    }

    public IArchitecture GetArchitecture()
    {
        return MainArchitecture.Interface;
    }
}
