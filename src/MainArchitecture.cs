using QFramework;
using UnityEngine;

/// <summary>
/// The menus' architecture: the audio system, on a GameObject of its own that outlives scene loads.
/// </summary>
public class MainArchitecture : Architecture<MainArchitecture>
{
    protected override void Init()
    {
        RegisterSystem(new GameObject("AudioSystem").AddComponent<AudioSystem>());
    }
}
