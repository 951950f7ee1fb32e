// Area H: the presentation components of the first scene (volumes, GUI camera, screen-fitted
// pieces, localized labels, level-of-detail shader, animated and spinning objects) and a GUI flow
// that slides a screen out with iTween.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public static partial class Scene
{
    /// <summary>
    /// Holds the FSM made at the end of AreaH; every Build replaces it with a new one.
    /// </summary>
    public static PlayMakerFSM ScreenFlow;

    /// <summary>
    /// Runs once per Build, after the other areas. Each object is made inactive, given its
    /// components and fields, and then activated, so its components' Awake and OnEnable see the
    /// fields already set.
    /// </summary>
    static partial void AreaH()
    {
        // HObject adds the component and activates the object in one step, because no fields are
        // set on InitVolume.
        HObject(Inactive("InitVolume", null), typeof(InitVolume));
        GameObject camera = Inactive("GUICamera", null);
        camera.AddComponent<Perspective2DSortMode>();
        camera.SetActive(true);

        // Pieces sized to the screen in their Start.
        GameObject background = Inactive("ScreenBackground", null);
        background.AddComponent<SetObjectScaleToScreenRes>().myObject = background;
        AdjustTransformSizeWithScreenRes curtain = background.AddComponent<AdjustTransformSizeWithScreenRes>();
        // HObject sets the Curtain child active at once, but it stays inactive in the hierarchy
        // and wakes only when the background is activated below.
        curtain.myObject = HObject(Inactive("Curtain", background.transform));
        curtain.myOffset = new Vector2(0f, 20f);
        AdjustPanelClipSizeWithScreenRes clip = background.AddComponent<AdjustPanelClipSizeWithScreenRes>();
        clip.myObject = background;
        clip.myPanel = HObject(Inactive("ScrollPanel", background.transform), typeof(UIPanel)).GetComponent<UIPanel>();
        AdjustColliderSizeWithScreenRes blocker = background.AddComponent<AdjustColliderSizeWithScreenRes>();
        blocker.myObject = background;
        // The collider is added to the background and handed to the adjuster in one step.
        blocker.myCollider = background.AddComponent<BoxCollider>();
        HObject(Inactive("LoadingHint", background.transform), typeof(DeactivateOnStart));
        // Activating the background wakes its adjusters together with the Curtain, ScrollPanel and
        // LoadingHint children, which were set active while it was off.
        background.SetActive(true);

        // Localized labels.
        GameObject title = Inactive("TitleLabel", null);
        title.AddComponent<UILabel>();
        title.AddComponent<LocalizeUILabel>().Key = "MAIN_TITLE";
        title.SetActive(true);
        GameObject cheat = Inactive("CheatLabel", null);
        cheat.AddComponent<UILabel>();
        cheat.AddComponent<LocalizeCheatLabel>().Key = "_PLAYERID_";
        cheat.SetActive(true);
        GameObject note = Inactive("NoteLabel", null);
        // AddComponent returns the new UILabel, so ShrinkToFit is tied to the label on its own
        // object.
        note.AddComponent<ShrinkToFit>().myLabel = note.AddComponent<UILabel>();
        note.SetActive(true);

        // The court floor: a shader swap at level of detail 0 (so at every level), a scrolled texture.
        GameObject floor = Inactive("CourtFloor", null);
        // A new Material is made from the shader here, rather than an asset shared with other
        // renderers.
        floor.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Court/Reflective"));
        floor.AddComponent<ShaderLod>().myShader = Shader.Find("Mobile/Diffuse");
        floor.AddComponent<AnimateUV>().offset = new Vector2(0.25f, 0f);
        floor.SetActive(true);

        // Moving decoration and the spinning ball preview.
        GameObject crowd = Inactive("Crowd", null);
        crowd.AddComponent<MeshRenderer>();
        ObjectAnimation crowdMotion = crowd.AddComponent<ObjectAnimation>();
        crowdMotion.rotationSpeedY = 10f;
        crowdMotion.uvSpeedU = 0.1f;
        crowd.SetActive(true);
        GameObject ball = Inactive("BallPreview", null);
        ball.layer = 9;
        ball.AddComponent<BoxCollider>();
        rotateme spin = ball.AddComponent<rotateme>();
        spin.myNormalSpeed = 30f;
        spin.myDecreaseSpeed = 60f;
        spin.myMaxAdditionalSpeed = 360f;
        spin.myMovementMultiplier = 2f;
        spin.myGUICamera = camera.GetComponent<Camera>();
        ball.SetActive(true);
        GameObject ballSkin = Inactive("BallPreviewUV", null);
        ballSkin.AddComponent<MeshRenderer>();
        ballSkin.AddComponent<rotatemeuv>().myGUICamera = camera.GetComponent<Camera>();
        ballSkin.SetActive(true);

        // Clips: one on request, one replayed after a delay, one chosen at random, and a splash
        // whose clip starts its particles and switches it off at its end.
        GameObject trophy = Inactive("Trophy", null);
        Clips(trophy, 1f, "Pulse");
        // The listener's list names the clip that Clips has just added.
        trophy.AddComponent<AnimationListener>().myAnimations = new List<string> { "Pulse" };
        trophy.SetActive(true);
        GameObject arrow = Inactive("HintArrow", null);
        // Clips returns the Animation, and its default clip is set to the only clip it holds.
        Clips(arrow, 1f, "Bounce").clip = "Bounce";
        DelayAnimationScript delayed = arrow.AddComponent<DelayAnimationScript>();
        delayed.myDelayTime = 2f;
        delayed.myAnimationState = "Bounce";
        arrow.SetActive(true);
        GameObject mascot = Inactive("Mascot", null);
        Clips(mascot, 5f, "Wave", "Jump", "Dance");
        mascot.AddComponent<RandomAnimation>();
        mascot.SetActive(true);
        GameObject splash = Inactive("Splash", null);
        Clips(splash, 1f, "Splash");
        GameObject sparks = Inactive("Sparks", splash.transform);
        // The child is left inactive here. HObject below activates it, but it wakes only together
        // with the splash.
        sparks.AddComponent<StopParticleOnDisable>();
        sparks.AddComponent<ParticleSystem>();
        splash.AddComponent<Animation_Particles>().myParticles = new[] { HObject(sparks) };
        splash.AddComponent<Animation_Deactivate>().myObjectsToDeactivate = new List<GameObject>();
        splash.SetActive(true);
        HObject(Inactive("Toast", null), typeof(Animation_Disable));

        // A GUI flow: leaving a screen slides it out, then the flow is at the main screen.
        GameObject shop = HObject(Inactive("ShopScreen", null));
        // The FSM is added while its object is inactive, so its states and transitions can be set
        // before it runs.
        ScreenFlow = Inactive("GUI_ScreenFlow", null).AddComponent<PlayMakerFSM>();
        ScreenFlow.AddAction("ShopOpen", new GUI_TransitionToMain { myObject = shop });
        VDGUI_iTweenMove slide = new VDGUI_iTweenMove();
        // Reset fills in defaults, so it has to come first. The settings below then override it,
        // and calling Reset later would undo them.
        slide.Reset();
        slide.usePreviousStateGameObject = new FsmBool { Value = true };
        slide.disableWhenFinishedIfSub = new FsmBool { Value = true };
        // Moves the object to x = -1400 over 0.5 seconds, then raises SlidOut.
        slide.vectorPosition = new FsmVector3 { Value = new Vector3(-1400f, 0f, 0f) };
        slide.time = 0.5f;
        slide.finishEvent = new FsmEvent("SlidOut");
        ScreenFlow.AddAction("SlideOut", slide);
        // Path of control: ShopOpen goes to SlideOut on ToMain, and SlideOut goes to Main on
        // FINISHED.
        ScreenFlow.AddTransition("ShopOpen", "ToMain", "SlideOut");
        ScreenFlow.AddTransition("SlideOut", "FINISHED", "Main");
        // The start state is chosen before activation, so the flow begins in ShopOpen.
        ScreenFlow.SetState("ShopOpen");
        ScreenFlow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds the given component types in order, activates the object and returns it. With no types
    /// it only activates the object. A child of an inactive parent wakes only when that parent
    /// does.
    /// </summary>
    static GameObject HObject(GameObject go, params System.Type[] components)
    {
        foreach (System.Type t in components) go.AddComponent(t);
        go.SetActive(true);
        return go;
    }

}
