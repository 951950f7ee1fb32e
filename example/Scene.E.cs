// Area E: the match and the map. The first scene holds the map with its court tiles (hidden while
// a game runs), the court choice and tutorial popups, the tutorial HUD and the tutorial flow's
// graph, the in-game flow's graph, the suspend check and the mini-game screen. LoadCourt builds a
// court scene as its scene file would (camera with its effects, hoop with a billboard, ball area
// and ball, the in-game managers, the HUD and the end screen with its share button); the betting
// flow's "LoadGame" loads it.
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public static partial class Scene
{
    public static GameObject Map, CourtScene, EndScreen, TutorialHud, MiniGameScreen;
    public static GambleButton GambleTile;
    public static PlayWithFriendsButton FriendsTile;
    public static List<ChoseLevelButton> CourtButtons;
    public static IngameSuspendCheck SuspendCheck;
    public static TutorialFocusBar TutorialBar;
    public static ScoreManager Score;
    public static Fever FeverMeter;
    public static BallController Balls;
    public static FocusBar FocusHud;
    public static CameraEffects Effects;
    public static GUI_IngameTutorial_Start_Button TutorialStart;
    public static GUI_IngameTutorial_End_Button TutorialEnd;

    static partial void AreaE()
    {
        // Server-pref defaults (the start's ServerPrefsSetup list): the rank that unlocks each court.
        ServerPrefsSetup defaults = Init.GetComponent<ServerPrefsSetup>();
        ServerGroupData courts = new ServerGroupData { myName = "Courts", myList = new List<ServerPrefsSetupData>() };
        for (int court = 1; court <= 4; court++)
            courts.myList.Add(new ServerPrefsSetupData { myKey = "COURT_" + court + "_0_unlockLevel", myInt = 3 * (court - 1) });
        defaults.myList.Add(courts);
        defaults.Init();

        // The map: a court tile and a play-with-friends tile, set up by the map with their index.
        Map = Inactive("Map", null);
        Map.AddComponent<DisableIngame>();
        GameObject tiles = Inactive("Tiles", Map.transform);
        Map.AddComponent<AddProgress>().myObj = tiles;
        GambleTile = Inactive("GambleTile", tiles.transform).AddComponent<GambleButton>();
        GambleTile.myUnlockLevelLabel = Child("Label", GambleTile.gameObject).AddComponent<UILabel>();
        GambleTile.myActiveObject = Child("Active", GambleTile.gameObject);
        GambleTile.myLockedObject = Child("Locked", GambleTile.gameObject);
        GambleTile.myActiveBoxCollider = GambleTile.myActiveObject.AddComponent<BoxCollider>();
        GambleTile.Init(0);
        FriendsTile = Inactive("FriendsTile", tiles.transform).AddComponent<PlayWithFriendsButton>();
        FriendsTile.myUnlockLevelLabel = Child("Label", FriendsTile.gameObject).AddComponent<UILabel>();
        FriendsTile.myActiveObject = Child("Active", FriendsTile.gameObject);
        FriendsTile.myLockedObject = Child("Locked", FriendsTile.gameObject);
        FriendsTile.myActiveBoxCollider = FriendsTile.myActiveObject.AddComponent<BoxCollider>();
        FriendsTile.myChildItem = Child("Button", FriendsTile.myActiveObject).AddComponent<GUI_MapButton>();
        FriendsTile.Init(1);
        GambleTile.gameObject.SetActive(true);
        FriendsTile.gameObject.SetActive(true);
        tiles.SetActive(true);
        Map.SetActive(true);

        // The court choice: one tile per court, locked below its rank.
        AD_Animation choice = AnimatedPopup<AD_Animation>("ChoseLevelPopup", null);
        Popups[PopUpScreen.PUS_CHOSE_LEVEL] = choice;
        CourtButtons = new List<ChoseLevelButton>();
        for (int court = 1; court <= 4; court++)
        {
            GameObject go = Inactive("Court" + court, choice.transform);
            go.AddComponent<BoxCollider>();
            ChoseLevelButton button = go.AddComponent<ChoseLevelButton>();
            button.myCourtNum = court;
            button.myLockedObject = Child("Locked", go);
            button.myLevelImage = Child("Image", go).AddComponent<MeshRenderer>();
            button.myResourcePath = "Courts/Court" + court;
            button.myLeveLabel = Child("Label", go).AddComponent<UILabel>();
            go.SetActive(true);
            CourtButtons.Add(button);
        }

        // The tutorial popups with their buttons, the tutorial HUD and the tutorial flow.
        TutorialStart = PopupButton<GUI_IngameTutorial_Start_Button>(PopUpScreen.PUS_INGAME_TUTORIAL_START);
        TutorialEnd = PopupButton<GUI_IngameTutorial_End_Button>(PopUpScreen.PUS_INGAME_TUTORIAL_END);
        PopupButton<GUI_IngameTutorial_End_Button>(PopUpScreen.PUS_INGAME_TUTORIAL_END_NO_COINS);
        TutorialHud = Inactive("TutorialHUD", null);
        GameObject bar = Child("FocusBar", TutorialHud);
        bar.SetActive(false);
        TutorialBar = bar.AddComponent<TutorialFocusBar>();
        TutorialBar.myProgressBar = bar.AddComponent<UISlider>();
        TutorialBar.myFocusAnimation = Clips(bar, 0.3f, "Tutorial_Focus_Start", "Tutorial_Focus_End");
        TutorialBar.myStartAnimation = "Tutorial_Focus_Start";
        TutorialBar.myEndAnimation = "Tutorial_Focus_End";
        TutorialBar.myBackgroundTransform = Child("Background", bar).transform;
        TutorialBar.myBackgroundTransform2 = Child("Background2", bar).transform;
        TutorialBar.myFocusEffect = Child("FeverEffect", bar);
        TutorialBar.myFocusEffect.SetActive(false);
        bar.SetActive(true);
        GameObject finger = Child("Finger", TutorialHud);
        finger.SetActive(false);
        TutorialFinger tap = finger.AddComponent<TutorialFinger>();
        tap.myFinger = finger.transform;
        tap.myFingerSprite = finger.AddComponent<UISprite>();
        tap.myMaxTimer = 2f;
        finger.SetActive(true);
        PlayMakerFSM tutorial = Flows[GUI_FlowFsm.FSM_GAMEPLAY_TUTORIAL];
        tutorial.AddTransition(null, "IngameTutorialStartGame", "TutorialGame");
        tutorial.AddAction("TutorialGame", new EStep(() =>
        {
            TutorialHud.SetActive(true);
            TutorialBar.ActivateBar();
            TutorialBar.SetScore(1f);
            TutorialBar.ActivateFever();
        }, 2f));
        tutorial.AddTransition("TutorialGame", "FINISHED", "TutorialEnd");
        tutorial.AddAction("TutorialEnd", new EStep(() =>
        {
            TutorialBar.DeactivateFever();
            TutorialBar.DeactivateBar();
        }));
        tutorial.AddAction("TutorialEnd", new VDGUI_ShowTutorialEndPopup());

        // The in-game flow: a match starts (init, start), its time runs up, the last chance is
        // played, and the end screen offers a rematch. The last-chance camera turns its effects on.
        PlayMakerFSM ingame = Flows[GUI_FlowFsm.FSM_INGAME];
        ingame.AddAction("Init", new EStep(() =>
        {
            EndScreen.SetActive(false);
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_INIT);
        }));
        ingame.AddTransition("Init", "FINISHED", "Ingame");
        ingame.AddAction("Ingame", new EStep(() =>
        {
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_START);
            SuspendCheck.Check(true);
        }));
        ingame.AddTransition("Ingame", "TimeUp", "TimeUp");
        ingame.AddAction("TimeUp", new EStep(() => Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_TIMES_UP)));
        ingame.AddTransition(null, "LastChance", "LastChance");
        ingame.AddAction("LastChance", new EStep(() =>
        {
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_LAST_CHANCE);
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_EFFECTS, new CameraEffectMsg { myCameraEffect = CameraEffect.CE_VIGNETTE, myActivate = true });
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_EFFECTS, new CameraEffectMsg { myCameraEffect = CameraEffect.CE_SPEED_PARTICLE, myActivate = true, myWaittime = 0.5f });
        }));
        ingame.AddTransition("LastChance", "FinishLastChance", "Endscreen");
        ingame.AddAction("Endscreen", new EStep(() =>
        {
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_END);
            SuspendCheck.Check(false);
            EndScreen.SetActive(true);
            // The end screen's share button tells of the match that just ended.
            MatchInfo match = RootSingleton.instance.CurrentMatchInfo;
            object opponent = null;
            match.myOpponentData?.TryGetValue("PlayerName", out opponent);
            EndScreen.GetComponentInChildren<GUI_EndScreen_Share_Button>().PrepareShareButton(match, match.myPlayerScore.ToString(), match.myPot.ToString(), opponent as string);
        }));
        ingame.AddTransition("Endscreen", "Rematch", "Init");
        // The betting flow loads the chosen court, but not over a match that is still running.
        Flows[GUI_FlowFsm.FSM_BETTING].AddTransition(null, "LoadGame", "LoadGame");
        Flows[GUI_FlowFsm.FSM_BETTING].AddAction("LoadGame", new EStep(() =>
        {
            if (CourtScene == null || ingame.ActiveStateName == "Endscreen") LoadCourt(RootSingleton.instance.CurrentSceneToLoad);
        }));

        GameObject suspend = Inactive("IngameSuspendCheck", null);
        SuspendCheck = suspend.AddComponent<IngameSuspendCheck>();
        suspend.SetActive(true);
        MiniGameScreen = Inactive("MiniGameSelection", null);
        MiniGameScreen.AddComponent<Minigame_SelectionScreen>();
    }

    // Loads a court scene (replacing the one loaded before), as its scene file would; the in-game
    // flow starts the match a second later.
    public static void LoadCourt(string sceneName)
    {
        if (CourtScene != null) UnityEngine.Object.Destroy(CourtScene);
        CourtScene = Inactive(sceneName ?? RootSingleton.instance.myCourtData[0].mySceneName, null);

        GameObject camera = Child("_Main Camera", CourtScene);
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 4f, -14f);
        camera.AddComponent<Camera>();
        camera.AddComponent<SmoothFollow>();
        camera.AddComponent<CameraFOVChanger>();
        Effects = camera.AddComponent<CameraEffects>();
        Effects.myVignette = Child("Vignette", camera);
        Clips(Effects.myVignette, 0.3f, "Ingame_Vignette_Start", "Ingame_Vignette_End");
        Effects.myVignette.SetActive(false);
        Effects.mySpeedParticle = Child("SpeedParticle", camera);
        Effects.mySpeedParticle.SetActive(false);

        GameObject hoop = Child("Hoop", CourtScene);
        hoop.transform.position = new Vector3(0f, 3.05f, 0f);
        GameObject sign = Child("OpponentSign", CourtScene);
        sign.transform.position = new Vector3(0f, 5f, 1f);
        sign.AddComponent<MeshRenderer>();
        sign.AddComponent<CameraFacingBillboard>();
        GameObject area = Child("NormalBallArea", CourtScene);
        area.transform.position = new Vector3(0f, 0f, -7f);
        area.AddComponent<BoxCollider>().size = new Vector3(6f, 1f, 3f);
        GameObject ball = Inactive("Ball", CourtScene.transform);
        ball.AddComponent<Ball>();
        GameObject aiming = Child("AimingLine", CourtScene);
        aiming.AddComponent<AimingController>().myLine = Child("Line", aiming);
        aiming.GetComponent<AimingController>().myLine.SetActive(false);

        GameObject managers = Inactive("GameManagers", CourtScene.transform);
        Balls = managers.AddComponent<BallController>();
        Balls.myBallPrefab = ball;
        Balls.myHoop = hoop.transform;
        Balls.myAimingController = aiming.GetComponent<AimingController>();
        FeverMeter = managers.AddComponent<Fever>();
        Score = managers.AddComponent<ScoreManager>();
        Score.myFever = FeverMeter;
        Score.myMinTime = 1f;
        Score.myMaxTime = 3f;
        Score.myOpponentManager = managers.AddComponent<OpponentManager>();
        Score.myOpponentManager.myScoreManager = Score;
        GameLogic logic = managers.AddComponent<GameLogic>();
        logic.myBallController = Balls;
        logic.myScoreManager = Score;
        managers.SetActive(true);

        GameObject hud = Child("FocusBar", CourtScene);
        hud.SetActive(false);
        FocusHud = hud.AddComponent<FocusBar>();
        FocusHud.myProgressBar = hud.AddComponent<UISlider>();
        FocusHud.myFocusAnimation = Clips(hud, 0.3f, "Focus_Start", "Focus_End");
        FocusHud.myStartAnimation = "Focus_Start";
        FocusHud.myEndAnimation = "Focus_End";
        FocusHud.myBackgroundTransform = Child("Background", hud).transform;
        FocusHud.myFocusEffect = Child("FeverEffect", hud);
        FocusHud.myFocusEffect.SetActive(false);
        hud.SetActive(true);

        // The end screen: rematch (not offered in friend challenges), challenge again and share.
        EndScreen = Child("EndScreen", CourtScene);
        EndScreen.SetActive(false);
        GameObject rematch = Child("Rematch", EndScreen);
        rematch.AddComponent<GUI_Rematch_Button>();
        Child("ChallengeAgain", EndScreen).AddComponent<GUI_EndScreen_ChallengeAgain>();
        Child("Share", EndScreen).AddComponent<GUI_EndScreen_Share_Button>();
        EndScreen.AddComponent<LevelTypeController>().myDeactivateOnChallenge = rematch;

        CourtScene.SetActive(true);
        EngineHost.After(1f, () => Flows[GUI_FlowFsm.FSM_INGAME].SetState("Init"));
    }

    // A popup of its own with a button child; returns the button.
    static T PopupButton<T>(PopUpScreen screen) where T : MonoBehaviour
    {
        AD_Animation popup = AnimatedPopup<AD_Animation>(screen.ToString(), null);
        Popups[screen] = popup;
        GameObject go = Child("Button", popup.gameObject);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<T>();
    }

}

// One step of a flow's graph (scene content): does its work on entry, then finishes once its wait
// has run out, so that the FINISHED transition moves on.
public class EStep : FsmStateAction
{
    readonly Action myWork;
    readonly float myWait;
    float myLeft;

    public EStep(Action work, float wait = 0f) { myWork = work; myWait = wait; }

    public override void OnEnter()
    {
        if (myWork != null) myWork();
        myLeft = myWait;
        if (myLeft <= 0f) Finish();
    }

    public override void OnUpdate()
    {
        myLeft -= Time.deltaTime;
        if (myLeft <= 0f) Finish();
    }
}
