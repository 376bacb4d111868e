/*
 * Tests the effect helper components on bare GameObjects by stepping the static Engine frame by
 * frame. The tests cover a curve lookup by key, effects that end once their particles die (one
 * destroyed, one only deactivated, and looped particles stopped after a set duration), and demo
 * movers that spin, orbit and translate. Each test starts from Engine.Reset, and parallel test
 * runs are switched off so that no two tests touch that static state at the same time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EffectTests
{
    public EffectTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void CurveKitFindsCurveByKey()
    {
        var curve = new AnimationCurve();
        var kit = new GameObject("Curves").AddComponent<CurveKit>();
        kit.curves = new List<ReferenceCollectorData> { new ReferenceCollectorData("jump", curve) };

        Assert.Same(curve, kit.GetCurve("jump"));
        // A key with no entry gives null rather than throwing.
        Assert.Null(kit.GetCurve("fall"));
    }

    [Fact]
    public void EffectsEndWhenTheirParticlesDie()
    {
        GameObject Effect(bool onlyDeactivate)
        {
            var go = new GameObject("Effect");
            var ps = go.AddComponent<ParticleSystem>();
            ps.startLifetime = 0.5f;
            go.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
            return go;
        }
        var destroyed = Effect(false);
        var deactivated = Effect(true);
        var looped = new GameObject("Looped");
        // The object stays inactive while its components are added and configured. In Unity, a
        // component on an inactive object does not wake until the object is activated, so loop and
        // effectDuration are already set when the effect starts.
        looped.SetActive(false);
        var loopedParticles = looped.AddComponent<ParticleSystem>();
        loopedParticles.loop = true;
        var mover = looped.AddComponent<CFX_Demo_Translate>();
        looped.AddComponent<CFX_AutoStopLoopedEffect>().effectDuration = 0.5f;
        looped.SetActive(true);

        // After 60 frames, both particle effects must still exist and the looped particles must
        // still live, but the translate mover must already be switched off. By 100 frames, the
        // first effect is destroyed, the second is only deactivated, and the looped particles have
        // stopped.
        Engine.Frames(60);
        Assert.True(destroyed != null && deactivated.activeSelf);
        Assert.False(mover.enabled);
        Assert.True(loopedParticles.IsAlive());

        Engine.Frames(40);
        Assert.True(destroyed == null);
        Assert.False(deactivated.activeSelf);
        Assert.False(deactivated == null);
        Assert.False(loopedParticles.IsAlive());
    }

    [Fact]
    public void DemoMoversTurnAndTravel()
    {
        var spinner = new GameObject("Spinner").AddComponent<CFX_AutoRotate>();
        spinner.rotation = new Vector3(0, 90, 0);
        var center = new GameObject("Center");
        var camera = new GameObject("Camera");
        camera.transform.position = new Vector3(10, 0, 0);
        camera.AddComponent<CFX_Demo_RotateCamera>().rotationCenter = center.transform;
        camera.GetComponent<CFX_Demo_RotateCamera>().speed = 90;
        var mover = new GameObject("Mover").AddComponent<CFX_Demo_Translate>();
        var drifter = new GameObject("Drifter").AddComponent<CFX_Demo_RandomDirectionTranslate>();
        drifter.gravity = true;
        var turned = new GameObject("Turned").AddComponent<CFX_Demo_RandomDir>();

        // Fifty frames at the stub's 0.02 s make one second. At 90 degrees per second the spinner
        // reaches y = 90, and the camera swings a quarter turn about the center's y axis, from
        // (10, 0, 0) to (0, 0, -10). The asserts also expect the mover at z = 30.
        Engine.Frames(50);

        Assert.Equal(90, spinner.transform.eulerAngles.y, 1);
        Assert.True(Vector3.Distance(new Vector3(0, 0, -10), camera.transform.position) < 0.01f);
        Assert.Equal(30, mover.transform.position.z, 1);
        // With gravity on, the drifter must have moved forward and dropped below its start. The
        // random turn must leave x at 0 but change y.
        Assert.True(drifter.transform.position.z > 0 && drifter.transform.position.y < 0);
        Assert.Equal(0, turned.transform.eulerAngles.x, 1);
        Assert.NotEqual(0, turned.transform.eulerAngles.y, 1);
    }
}
