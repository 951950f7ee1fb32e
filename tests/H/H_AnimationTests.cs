/*
 * Tests animation helper components on objects built by Clipped, which returns an inactive object
 * whose Animation holds named clips of 0.5 s each. Components are added and configured while the
 * object is inactive, and the object is then activated, so their enable and start code sees the
 * set fields. Hooks are called by name with SendMessage, and time passes through EngineHost.Step,
 * Run and RunUntil.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Clip hooks and clip players, called as the host calls them: clip events by SendMessage, Unity
// messages over frames.
public class H_AnimationTests : H_Base
{
    /// <summary>
    /// The object starts inactive (Scene.Inactive with no parent), and every clip is 0.5 s long;
    /// the frame counts checked below depend on that length.
    /// </summary>
    static GameObject Clipped(string name, params string[] clips)
    {
        GameObject go = Scene.Inactive(name, null);
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips) animation.AddClip(clip, 0.5f);
        return go;
    }

    // H3: the end hook waits for the clip to stop, then switches off the others and itself.
    [Fact]
    public void EndAnimationCallbackSwitchesOffOnceTheClipEnds()
    {
        GameObject popup = Clipped("Popup", "End");
        GameObject shade = new GameObject("Shade");
        popup.AddComponent<Animation_Deactivate>().myObjectsToDeactivate = new List<GameObject> { shade };
        popup.SetActive(true);
        // Playing End before the hook gives the hook a running clip to wait for.
        popup.GetComponent<Animation>().Play("End");

        // One frame after the hook, nothing is off yet, because the 0.5 s clip is still playing.
        popup.SendMessage("EndAnimationCallback");
        EngineHost.Step();
        Assert.True(popup.activeSelf);
        Assert.True(shade.activeSelf);

        // The 0.5 s clip must end within 30 default-length frames; only then are the popup and the
        // shade switched off.
        EngineHost.RunUntil(() => !popup.activeSelf, 30);
        Assert.False(popup.activeSelf);
        Assert.False(shade.activeSelf);
    }

    /// <summary>
    /// DeactivateOtherObjectsOnly switches off the listed shade and leaves the popup on.
    /// PlayParticle with index 1 starts only the second system, PlayAllParticles starts the rest,
    /// and Disable switches off the popup itself.
    /// </summary>
    [Fact]
    public void OtherHooksSwitchOffOthersOrSelfAndPlayParticles()
    {
        GameObject popup = Clipped("Popup");
        GameObject shade = new GameObject("Shade");
        popup.AddComponent<Animation_Deactivate>().myObjectsToDeactivate = new List<GameObject> { shade };
        popup.AddComponent<Animation_Disable>();
        GameObject[] sparks = { new GameObject("A"), new GameObject("B") };
        foreach (GameObject spark in sparks) spark.AddComponent<ParticleSystem>();
        popup.AddComponent<Animation_Particles>().myParticles = sparks;
        popup.SetActive(true);

        popup.SendMessage("DeactivateOtherObjectsOnly");
        EngineHost.Step();
        Assert.False(shade.activeSelf);
        Assert.True(popup.activeSelf);

        popup.SendMessage("PlayParticle", 1);
        Assert.False(sparks[0].GetComponent<ParticleSystem>().isPlaying);
        Assert.True(sparks[1].GetComponent<ParticleSystem>().isPlaying);
        popup.GetComponent<Animation_Particles>().PlayAllParticles();
        Assert.True(sparks[0].GetComponent<ParticleSystem>().isPlaying);

        popup.SendMessage("Disable");
        Assert.False(popup.activeSelf);
    }

    // H4: enabling stops the default clip; the named clip plays every myDelayTime seconds.
    [Fact]
    public void DelayedClipReplaysEveryDelay()
    {
        GameObject arrow = Clipped("Arrow", "Idle", "Bounce");
        DelayAnimationScript delayed = arrow.AddComponent<DelayAnimationScript>();
        delayed.myDelayTime = 1f;
        delayed.myAnimationState = "Bounce";
        arrow.SetActive(true);
        Animation clips = arrow.GetComponent<Animation>();
        // Nothing plays right after activation, although Idle is the first clip added.
        Assert.False(clips.isPlaying);

        // With frames of 0.1 s and myDelayTime of 1, the first Bounce starts about 10 frames in,
        // so 9 to 11 frames are allowed.
        int first = EngineHost.RunUntil(() => clips.isPlaying, 30, 0.1f);
        Assert.Equal("Bounce", clips.playingClip);
        EngineHost.RunUntil(() => !clips.isPlaying, 30, 0.1f);
        // The 0.5 s clip ends about 5 frames after it starts, and the next start comes about 5
        // frames after that. That puts the starts about 1 s apart, so the delay is measured from
        // start to start.
        int second = EngineHost.RunUntil(() => clips.isPlaying, 30, 0.1f);
        Assert.InRange(first, 9, 11);
        Assert.InRange(second, 4, 6);
    }

    /// <summary>
    /// RandomAnimation starts one of its three clips on activation. Which one is not fixed, so the
    /// test only checks that the playing clip is in the set.
    /// </summary>
    [Fact]
    public void RandomAnimationPlaysOneOfItsClipsAndSpacePlaysTheDefault()
    {
        GameObject mascot = Clipped("Mascot", "Wave", "Jump", "Dance");
        mascot.AddComponent<RandomAnimation>();
        mascot.SetActive(true);
        Assert.Contains(mascot.GetComponent<Animation>().playingClip, new[] { "Wave", "Jump", "Dance" });

        // PlayAnimationOnSpace plays nothing on a frame without Space; once Space is in
        // Input.heldKeys, the next frame plays Wave. H_Base clears the held keys after the test.
        GameObject debug = Clipped("Debug", "Wave");
        debug.AddComponent<PlayAnimationOnSpace>().myAnimation = debug.GetComponent<Animation>();
        debug.SetActive(true);
        EngineHost.Step();
        Assert.False(debug.GetComponent<Animation>().isPlaying);
        Input.heldKeys.Add(KeyCode.Space);
        EngineHost.Step();
        Assert.Equal("Wave", debug.GetComponent<Animation>().playingClip);
    }

    // H10
    [Fact]
    public void DisablingStopsTheParticles()
    {
        // The system is already playing when the component is added; deactivating the object must
        // stop it.
        GameObject sparks = new GameObject("Sparks");
        sparks.AddComponent<ParticleSystem>().Play();
        sparks.AddComponent<StopParticleOnDisable>();

        sparks.SetActive(false);

        Assert.False(sparks.GetComponent<ParticleSystem>().isPlaying);
    }
}
