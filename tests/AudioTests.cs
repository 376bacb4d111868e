/*
 * Drives the AudioSystem taken from the game's architecture and checks it through the scene's
 * AudioSource components and the clip names that Playing() lists. The first test expects one-shot
 * effects to reuse a fixed set of sources, and a clip to stay the same loaded object while it is
 * in use but to be loaded afresh after a long idle spell. The second expects background music to
 * switch at once or by crossfade, and a clip to play once before a looping track takes over.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

public class AudioTests : PlayTest
{
    static AudioSystem Audio => MainArchitecture.Interface.GetSystem<AudioSystem>();
    /// <summary>
    /// Single throws unless exactly one playing source has that clip name, so every lookup also
    /// asserts that the clip plays on one source only.
    /// </summary>
    static AudioSource Source(string clip) => Object.FindObjectsOfType<AudioSource>().Single(a => a.isPlaying && a.clip.name == clip);

    [Fact]
    public void EffectsComeFromThePoolAndUnusedClipsUnloadAfterThirtySeconds()
    {
        Run("frames 10");
        int sources = Object.FindObjectsOfType<AudioSource>().Length;
        Audio.PlayClickSound();
        Run("frames 2");
        Assert.Contains("audio_click", Playing());
        // Twelve hover effects are spaced twelve frames apart. If each one took a new AudioSource,
        // the count checked below would grow, so equality shows that sources are handed back and
        // reused.
        for (int i = 0; i < 12; i++)
        {
            Run("frames 12");
            Audio.PlaySoundEffect("Audio/Button_Hover").Forget();
        }
        Run("frames 12");
        Assert.Equal(sources, Object.FindObjectsOfType<AudioSource>().Length);

        Audio.PlaySoundEffect("Audio/Win_Result").Forget();
        Run("frames 110");
        var clip = Resources.Load<AudioClip>("Audio/Win_Result");
        // At the stub's 0.02 s per frame, 1440 frames are 28.8 s, under thirty seconds. The
        // replayed clip must therefore still be the same cached object.
        Run("frames 1440");
        Audio.PlaySoundEffect("Audio/Win_Result").Forget();
        Run("frames 75");
        Assert.Contains("Win_Result", Playing());
        Assert.Same(clip, Resources.Load<AudioClip>("Audio/Win_Result"));
        // Another 1600 frames, which is 32 s at that rate, go past the idle limit, so the next
        // load yields a new clip object.
        Run("frames 1600");
        Assert.NotSame(clip, Resources.Load<AudioClip>("Audio/Win_Result"));
    }

    [Fact]
    public void MusicSwitchesDirectlyOrWithAFadeAndPlaysASequence()
    {
        Run("frames 100");
        var music = Source("BG_inStart_Night_Parade");
        // Asking directly for the track that is already playing keeps the same source, which the
        // next assert checks by reference.
        Audio.SetBGM("Audio/BG_inStart_Night_Parade", new BGMTransitioDirectly()).Forget();
        Run("frames 80");
        Assert.Same(music, Source("BG_inStart_Night_Parade"));
        Audio.SetBGM("Audio/BG_inGame1_Monster_Lurking_Underwater", new BGMTransitioWithFade()).Forget();
        // Five frames into the fade, the new track must still be quiet and the old one still loud.
        // After 80 more frames, the new track is at full volume and is the only one playing,
        // looping.
        Run("frames 5");
        Assert.True(Source("BG_inGame1_Monster_Lurking_Underwater").volume < 0.3f);
        Assert.True(Source("BG_inStart_Night_Parade").volume > 0.7f);
        Run("frames 80");
        Assert.Equal(1, Source("BG_inGame1_Monster_Lurking_Underwater").volume);
        Assert.Equal("BG_inGame1_Monster_Lurking_Underwater (loop)", Playing().Trim());

        // With a direct switch, the new track is at full volume within five frames, while the old
        // track's volume is still above 0.7.
        Audio.SetBGM("Audio/BG_inStart_Night_Parade", new BGMTransitioDirectly()).Forget();
        Run("frames 5");
        Assert.Equal(1, Source("BG_inStart_Night_Parade").volume);
        Assert.True(Source("BG_inGame1_Monster_Lurking_Underwater").volume > 0.7f);
        Run("frames 80");

        // The first clip plays once without a loop, and then the second clip follows as looping
        // music.
        Audio.PlayBGMSequence("Audio/Win_Result", "Audio/BG_inGame1_Monster_Lurking_Underwater", new BGMTransitioDirectly()).Forget();
        Run("frames 50");
        Assert.Equal("Win_Result", Playing().Trim());
        Run("frames 60");
        Assert.Equal("BG_inGame1_Monster_Lurking_Underwater (loop)", Playing().Trim());
    }
}
