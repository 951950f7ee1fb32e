/*
 * Drives the court camera through posted messages and engine steps, then reads the effect objects,
 * the main camera and a billboard. LoadCourt has to run first so the court and its camera exist,
 * and Effect lets each test queue an effect with an optional wait.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// E5, E6: the court camera's effects, field of view and the billboards that face it.
public class E_CameraTests : E_Base
{
    static void LoadCourt()
    {
        StartGame();
        Scene.LoadCourt(null);
        EngineHost.Step();
    }

    static void Effect(CameraEffect effect, bool on, float wait = 0f)
    {
        Send(PMMessageType.PM_CAMERA_EFFECTS, new CameraEffectMsg { myCameraEffect = effect, myActivate = on, myWaittime = wait });
    }

    [Fact]
    public void EffectsApplyAtOnceOrWhenTheirWaitRunsOutAndClearAllEmptiesTheQueue()
    {
        LoadCourt();
        Effect(CameraEffect.CE_VIGNETTE, true);
        Assert.True(Scene.Effects.myVignette.activeSelf);
        Assert.Equal("Ingame_Vignette_Start", Scene.Effects.myVignette.GetComponent<Animation>().playingClip);

        Effect(CameraEffect.CE_SPEED_PARTICLE, true, 0.5f);
        // The 0.5 s wait falls between these checks: the particle is still off after 12 steps and
        // on after 4 more.
        EngineHost.Run(12);
        Assert.False(Scene.Effects.mySpeedParticle.activeSelf);
        EngineHost.Run(4);
        Assert.True(Scene.Effects.mySpeedParticle.activeSelf);

        Effect(CameraEffect.CE_SPEED_PARTICLE, false, 0.5f);
        Effect(CameraEffect.CE_VIGNETTE, true, 1f);
        // Clear-all is queued behind a pending particle-off and a 1 s vignette. Within 10 steps it
        // empties the queue and ends both effects, the vignette through its end clip.
        Effect(CameraEffect.CE_CLEAR_ALL, false, 0.2f);
        EngineHost.Run(10);
        Assert.Empty(Scene.Effects.myQueuedEffects);
        Assert.False(Scene.Effects.mySpeedParticle.activeSelf);
        Assert.Equal("Ingame_Vignette_End", Scene.Effects.myVignette.GetComponent<Animation>().playingClip);
    }

    [Fact]
    public void FieldOfViewOffsetAndBillboardsFacingTheCamera()
    {
        // The offset is set before the court loads, so the camera starts at the 65 asserted below.
        CustomUtility.CurrentFOV = 5f;
        LoadCourt();
        Camera camera = Camera.main;
        Assert.Equal(65f, camera.fieldOfView);
        CameraFOVChanger changer = camera.GetComponent<CameraFOVChanger>();
        // With forceFov on, a field of view changed from outside is put back to 65 on the next
        // step.
        changer.forceFov = true;
        camera.fieldOfView = 40f;
        EngineHost.Step();
        Assert.Equal(65f, camera.fieldOfView);

        Transform sign = Scene.CourtScene.transform.Find("rot_OpponentSign/OpponentSign");
        Assert.NotNull(sign);
        Assert.Equal(new Vector3(0f, 5f, 1f), sign.parent.position);
        Assert.Equal(new Vector3(0f, 5f, 1f), sign.position);
        Assert.Equal(Scene.CourtScene.transform, sign.parent.parent);
        // The camera goes 10 units behind the sign on z. One step turns the sign 180° about y to
        // face it, and its position stays the same.
        camera.transform.position = sign.position + new Vector3(0f, 0f, -10f);
        EngineHost.Step();
        Assert.Equal(new Vector3(0f, 180f, 0f), sign.localEulerAngles);
        Assert.Equal(new Vector3(0f, 5f, 1f), sign.position);
    }
}
