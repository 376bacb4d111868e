using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The start, in MainScene: builds the UI root with its layers and opens the main menu.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    private void Start()
    {
        Loader.Instantiate("Prefab/UIRoot");
        UIBase<MainPanel>.Open().Forget();
    }
}
