// The first scene, built in code: the objects a scene file would hold, with their components and
// inspector settings. Objects are made inactive, set up, then activated, as a scene load does; the
// InitHandler object comes first so that its Awake runs before every other Awake. Each area of
// the game adds its own objects in its Scene.<area>.cs file.
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Servers;
using UnityEngine;

public static partial class Scene
{
    public static GameBackend Backend;
    public static SdkBackend SdkServer;

    public static InitHandler Init;
    public static PopUpManager PopupManager;
    public static readonly Dictionary<PopUpScreen, AD_Base> Popups = new Dictionary<PopUpScreen, AD_Base>();
    public static readonly Dictionary<GUI_FlowFsm, PlayMakerFSM> Flows = new Dictionary<GUI_FlowFsm, PlayMakerFSM>();
    public static SharedGUIController SharedGui;

    // The stand-in servers, started once per process on free ports of 127.0.0.1.
    public static void StartServers()
    {
        if (Backend == null) Backend = GameBackend.Start();
        if (SdkServer == null) SdkServer = SdkBackend.Start();
    }

    public static void Build()
    {
        StartServers();
        Popups.Clear();
        Flows.Clear();

        GameObject init = Inactive("InitHandler", null);
        Init = init.AddComponent<InitHandler>();
        Init.myBackendAdress = Backend.BaseUrl;
        Init.myStoreID = STORE_ID.GOOGLE_PLAY;
        Init.myProfilePicWidth = "200";
        Init.myCourts = new List<CourtData>
        {
            Court("Court_Street", "StreetMusic"), Court("Court_Beach", "BeachMusic"),
            Court("Court_Gym", "GymMusic"), Court("Court_Arena", "ArenaMusic"),
        };
        ServerPrefsSetup defaults = init.AddComponent<ServerPrefsSetup>();
        defaults.myList = new List<ServerGroupData>
        {
            new ServerGroupData
            {
                myName = "Timeouts",
                myList = new List<ServerPrefsSetupData>
                {
                    Float("TIMEOUT_TRY_1", 10f), Float("TIMEOUT_TRY_2", 15f), Float("TIMEOUT_TRY_3", 20f),
                    Float("SEND_TIMEOUT_TRY_1", 10f), Float("SEND_TIMEOUT_TRY_2", 15f), Float("SEND_TIMEOUT_TRY_3", 20f),
                },
            },
            BallPrices(),
        };
        init.SetActive(true);

        foreach (GUI_FlowFsm flow in Enum.GetValues(typeof(GUI_FlowFsm)))
        {
            GameObject go = Inactive(flow.ToString(), null);
            PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
            go.AddComponent<AddFsmToRootsingelton>().myFlow = flow;
            Flows[flow] = fsm;
            go.SetActive(true);
        }

        Popups[PopUpScreen.PUS_NO_CONNECTION] = AnimatedPopup<AD_NoConnection_Popup>("NoConnectionPopup", null);
        Popups[PopUpScreen.PUS_PROFILE] = AnimatedPopup<AD_ProfilePopup>("ProfilePopup", null);

        AreaB();
        AreaD();
        AreaE();
        AreaF();
        AreaG();
        AreaH();

        BuildPopupManager();
        BuildSharedGui();
    }

    static partial void AreaB();
    static partial void AreaD();
    static partial void AreaE();
    static partial void AreaF();
    static partial void AreaG();
    static partial void AreaH();

    // The popup manager with its FSM: every PopUpScreen gets a popup, in enum order; screens
    // that no area set up get a plain animated popup. The FSM's own graph (scene content) shows,
    // replaces and hides the popup it is given, then returns to "Idle" and asks for the next
    // queued request.
    static void BuildPopupManager()
    {
        GameObject go = Inactive("PopUpManager", null);
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        fsm.SetState("Idle");
        foreach (string show in new[] { "Show", "Replace", "Hide", "HideLast" })
        {
            fsm.AddAction(show, new PopupFsmStep(show));
            fsm.AddTransition("Idle", show, show);
            fsm.AddTransition(show, "FINISHED", "Idle");
        }
        PopupManager = go.AddComponent<PopUpManager>();
        PopupManager.myPopUps = new List<AD_Base>();
        foreach (PopUpScreen screen in Enum.GetValues(typeof(PopUpScreen)))
        {
            if (!Popups.ContainsKey(screen)) Popups[screen] = AnimatedPopup<AD_Animation>(screen.ToString(), null);
            Popups[screen].transform.SetParent(go.transform, false);
            PopupManager.myPopUps.Add(Popups[screen]);
        }
        go.SetActive(true);
    }

    static void BuildSharedGui()
    {
        GameObject go = Inactive("SharedGUI", null);
        SharedGui = go.AddComponent<SharedGUIController>();
        SharedGui.myGameObjects = new List<AD_Base>();
        foreach (SharedGUIObject piece in Enum.GetValues(typeof(SharedGUIObject)))
            if (piece != SharedGUIObject.NUM_OF_OBJECTS)
                SharedGui.myGameObjects.Add(AnimatedPopup<AD_Animation>(piece.ToString(), go.transform));
        go.SetActive(true);
    }

    // A popup object (inactive until shown) with its start and end clips.
    public static T AnimatedPopup<T>(string name, Transform parent) where T : AD_Base
    {
        GameObject go = Inactive(name, parent);
        Clips(go, 0.25f, "Start", "End");
        T popup = go.AddComponent<T>();
        if (popup is AD_Animation animated)
        {
            animated.myStartAnimation = "Start";
            animated.myEndAnimation = "End";
            animated.myLinkedObjects = new List<AD_Animation>();
        }
        return popup;
    }

    public static GameObject Inactive(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    // A manager: an active object with its component.
    static T Manager<T>(string name) where T : Component
    {
        GameObject go = Inactive(name, null);
        T manager = go.AddComponent<T>();
        go.SetActive(true);
        return manager;
    }

    static Animation Clips(GameObject go, float seconds, params string[] names)
    {
        Animation clips = go.AddComponent<Animation>();
        foreach (string name in names) clips.AddClip(name, seconds);
        return clips;
    }

    // A profile picture on a mesh, with the default material.
    static IngamePicture Picture(string name, GameObject parent)
    {
        GameObject go = Child(name, parent);
        IngamePicture picture = go.AddComponent<IngamePicture>();
        picture.myMeshRenderer = go.AddComponent<MeshRenderer>();
        picture.myDefaultMaterial = new Material(Shader.Find("Unlit/Texture"));
        picture.myDefaultProfileMaterial = picture.myDefaultMaterial;
        return picture;
    }

    static CourtData Court(string scene, string music)
    {
        return new CourtData { mySceneName = scene, myMusicName = music };
    }

    static ServerPrefsSetupData Float(string key, float value)
    {
        return new ServerPrefsSetupData { myKey = key, myPopupIndex = 2, myFloat = value };
    }
}

// One step of the popup FSM's graph: shows, replaces or hides the popup in its variable, then
// finishes (back to "Idle", where the next queued request is asked for).
public class PopupFsmStep : FsmStateAction
{
    readonly string myStep;

    public PopupFsmStep(string step) { myStep = step; }

    public override void OnEnter()
    {
        PlayMakerFSM fsm = RootSingleton.instance.myPopupManager.GetComponent<PlayMakerFSM>();
        GameObject shown = fsm.FsmVariables.GetFsmGameObject("PopUpTransform").Value;
        if (myStep == "Replace")
        {
            foreach (AD_Base open in Scene.PopupManager.myPopUps)
                if (open.gameObject.activeSelf) Close(open);
            shown = fsm.FsmVariables.GetFsmGameObject("ReplacePopupTransform").Value;
        }
        AD_Base popup = shown.GetComponent<AD_Base>();
        if (myStep == "Show" || myStep == "Replace") popup.Activate();
        else Close(popup);
        Finish();
    }

    // Plays the end clip; its clip event tells the popup to hide once the clip stops.
    static void Close(AD_Base popup)
    {
        popup.Deactivate();
        popup.SendMessage("EndAnimationCallback");
    }

    public override void OnExit()
    {
        EngineHost.Post(() => Postmaster.GetInstance().SendMessage(PMMessageType.PM_POPUPQUEUE));
    }
}
