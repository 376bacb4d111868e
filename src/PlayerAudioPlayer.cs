/*
 * Plays the walking sound through AudioSystem each time PlayStep is called; GetArchitecture lets
 * GetSystem find that system.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using UnityEngine;

public class PlayerAudioPlayer:MonoBehaviour,IController
{

    public void PlayStep()
    {
        this.GetSystem<AudioSystem>().PlaySoundEffect("Audio/Chara_Walk").Forget();
    }
    public IArchitecture GetArchitecture()
    {
        return GameArchitecture.Interface;
    }
}
