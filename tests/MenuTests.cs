/*
 * Drives the main menu by sending text commands to the host, then checks the scene, the text from
 * Host.Show, and the audio name after its "playing: " marker. Each test starts from the menu that
 * the PlayTest constructor has already brought up, so no test depends on another. StartRound
 * clicks Start and waits 70 frames, which the round tests also use before GameScene is checked.
 * Panels are told apart by their layer parent (Normal or Popup) and by whether GameObject.Find
 * still sees them.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : PlayTest
{
    static void StartRound() => Run("click BtnStart", "frames 70");

    [Fact]
    public void StartOpensMainMenuWithItsMusic()
    {
        Assert.Equal("Normal", GameObject.Find("MainPanel(Clone)").transform.parent.name);
        Assert.StartsWith("BG_inStart_Night_Parade (loop)", Playing());
    }

    [Fact]
    public void GuidePagesThroughItsSpritesAndReopensAtFirstPage()
    {
        Run("click BtnTip", "frames 2");
        Assert.Equal("Popup", GameObject.Find("GuidePanel(Clone)").transform.parent.name);
        Assert.Contains("Page \"1/3\"", Host.Show());
        // On page 1 the left arrow is hidden, so GameObject.Find returns null for it.
        Assert.False(Active("BtnLeft"));

        // Two right clicks from page 1 reach page 3/3, whose sprite name Guide3 appears next to
        // the page text in Show. At the last page the right arrow hides and the left arrow shows.
        Run("click BtnRight", "click BtnRight", "frames 1");
        Assert.Contains("Guide [Guide3]\n      Page \"3/3\"", Host.Show());
        Assert.False(Active("BtnRight"));
        Assert.True(Active("BtnLeft"));

        Run("click BtnLeft", "frames 1");
        Assert.Contains("Page \"2/3\"", Host.Show());

        // The guide is closed while on page 2, yet reopening it shows 1/3, so the page index
        // resets on open.
        Run("click BtnClose", "frames 1");
        Assert.False(Active("GuidePanel(Clone)"));
        Run("click BtnTip", "frames 2");
        Assert.Contains("Page \"1/3\"", Host.Show());
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // The quit button is expected to set the host's quit flag.
        Run("click BtnQuit", "frames 1");
        Assert.True(Host.quit);
    }

    [Fact]
    public void StartingARoundOpensTheGameScreen()
    {
        StartRound();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(3, Object.FindObjectsOfType<HpController>().Length);
        Assert.Contains("Score \"0\"", Host.Show());
        Assert.Contains("BG_inGame1_Monster_Lurking_Underwater (loop)", Playing());
        Assert.False(Active("MainPanel(Clone)"));
        Assert.False(Active("TransitionPanel(Clone)"));
    }

    [Fact]
    public void BackReturnsToTheMainMenuScene()
    {
        StartRound();
        // After 80 frames the menu is back, and the game panel and player are no longer found.
        Run("click BtnBack", "frames 80");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(Active("MainPanel(Clone)"));
        Assert.False(Active("GamePanel(Clone)"));
        Assert.False(Active("Player(Clone)"));
    }

    [Fact]
    public void TipClosesItselfAfterOneSecond()
    {
        // The tip is opened directly rather than from a button. It is still up at frame 45 and
        // gone by frame 55, which brackets its self-close between those frames.
        UIBase<TipPanel>.Open().Forget();
        Run("frames 45");
        Assert.Equal("Popup", GameObject.Find("TipPanel(Clone)").transform.parent.name);
        Run("frames 10");
        Assert.False(Active("TipPanel(Clone)"));
    }

    [Fact]
    public void ButtonsPlayTheirSoundsAndShowTheirImageOnHover()
    {
        // Hovering shows a child named Hover and plays Button_Hover. Leaving hides it again, and a
        // click plays Button_Click.
        Run("hover BtnStart", "frames 2");
        Assert.True(Active("Hover"));
        Assert.Contains("Button_Hover", Playing());
        Run("leave BtnStart", "click BtnTip", "frames 2");
        Assert.False(Active("Hover"));
        Assert.Contains("Button_Click", Playing());
    }

    [Fact]
    public void LayerStackHidesRestoresAndShowsTheNewTop()
    {
        Run("click BtnTip", "frames 2");
        // Opening the tip over the guide hides the guide but not the main panel, because the main
        // panel sits on the Normal layer and only the Popup layer is stacked.
        UIBase<TipPanel>.Open().Forget();
        Run("frames 2");
        Assert.False(Active("GuidePanel(Clone)"));
        Assert.True(Active("MainPanel(Clone)"));

        // Reopening the guide moves the existing instance to the top, as child 1 of the Popup
        // layer after the tip at index 0. The tip is hidden in turn.
        UIBase<GuidePanel>.Open().Forget();
        Run("frames 2");
        Assert.True(Active("GuidePanel(Clone)"));
        Assert.False(Active("TipPanel(Clone)"));
        Assert.Equal("GuidePanel(Clone)", UIManager.I.GetLayer(UILayer.Popup).GetChild(1).name);

        // Closing the top guide shows the tip again. The tip then closes itself within 60 frames,
        // leaving the Popup layer with no children.
        Run("click BtnClose", "frames 2");
        Assert.True(Active("TipPanel(Clone)"));
        Run("frames 60");
        Assert.Equal(0, UIManager.I.GetLayer(UILayer.Popup).childCount);
    }
}
