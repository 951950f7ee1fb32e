// Area G: the social and competition screens (achievements, leaderboards, the news hub with the
// Challenge Center and the player of the week, challenge setup, the friend picker, the tournament
// bracket), the quick-challenge map tile, the Gumbler map entry, and the managers for the upload
// queue, push and local notifications, the rate prompt and the native push token. The flows show
// a screen in the state that an event leads to (the flows' graphs are scene content).
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public static partial class Scene
{
    public static AchievementScreen Achievements;
    public static LeaderboardScreen Leaderboard;
    public static NewsRoot News;
    public static ChallengeSetup ChallengeSetupScreen;
    public static SelectFriendToChallengePopup FriendPicker;
    public static SearchTournament Tournament;
    public static ChallengeFriendButton QuickChallenge;
    public static ActivateOnChallenge ChallengeBadge;
    public static VDGumbler_InfoScreen GumblerInfo;
    public static GameObject GumblerExitText;
    public static GameObject RateReceiver;
    public static GameObject PushTokenReceiver;

    static partial void AreaG()
    {
        Manager<SendChallengesController>("SendChallengesController");
        Manager<PushNotificationManager>("PushNotificationManager");
        RateReceiver = Manager<RateManager>("RateManager").gameObject;
        PushTokenReceiver = Manager<UrbanRemoteNotification>("UrbanRemoteNotification").gameObject;

        // Prefabs live under an inactive holder: copies are active and wake once placed in a screen.
        GameObject prefabs = Inactive("G_Prefabs", null);
        Camera camera = Child("G_Camera", null).AddComponent<Camera>();

        Achievements = GScreen<AchievementScreen>("AchievementScreen");
        Achievements.myPrefab = GAchievementRow(prefabs);
        Achievements.myGridParent = GGrid(Achievements.gameObject, out Achievements.myGrid);
        Achievements.myCamera = camera;

        Leaderboard = GScreen<LeaderboardScreen>("LeaderboardScreen");
        GameObject board = Leaderboard.gameObject;
        Leaderboard.myPrefab = GLeaderboardRow(prefabs);
        Leaderboard.myLoading = Child("Loading", board);
        Leaderboard.myFailRoot = Child("Fail", board);
        Leaderboard.myLeaderboardRoot = Child("List", board);
        Leaderboard.myUIDraggablePanel = Leaderboard.myLeaderboardRoot.AddComponent<UIDraggablePanel>();
        Leaderboard.myGridParent = GGrid(Leaderboard.myLeaderboardRoot, out Leaderboard.myGrid);
        Leaderboard.myScoreCheckbox = Child("ScoreCheckbox", board).AddComponent<UICheckbox>();
        Leaderboard.myWinningsCheckbox = Child("WinningsCheckbox", board).AddComponent<UICheckbox>();
        Leaderboard.myButtonBlocker = Child("Blocker", board);
        Leaderboard.myCamera = camera;
        Leaderboard.myGlobalTitle = Child("GlobalTitle", board);
        Leaderboard.myFriendTitle = Child("FriendTitle", board);
        Leaderboard.myGlobalSelected = Child("GlobalSelected", board);
        Leaderboard.myFBSelected = Child("FriendsSelected", board);
        GLeaderboardTab("GlobalTab", true);
        GLeaderboardTab("FriendsTab", false);

        News = GScreen<NewsRoot>("NewsRoot");
        GameObject news = News.gameObject;
        ChallengeCenterScreen center = Child("ChallengeCenter", news).AddComponent<ChallengeCenterScreen>();
        center.myPrefab = GChallengeRow(prefabs);
        center.myGridParent = GGrid(center.gameObject, out center.myGrid);
        center.myDragPanel = center.gameObject.AddComponent<UIDraggablePanel>();
        center.myLoading = Child("Loading", center.gameObject);
        center.myHaveChallenges = Child("HaveChallenges", center.gameObject);
        center.myNoChallenges = Child("NoChallenges", center.gameObject);
        center.myNewChallenge = Child("NewChallenge", center.gameObject);
        center.myFailRoot = Child("Fail", center.gameObject);
        center.myLoginRoot = Child("Login", center.gameObject);
        center.myCamera = camera;
        News.myChallengeCenterScreen = center;
        PlayerOfTheWeekScreen potw = Child("PlayerOfTheWeek", news).AddComponent<PlayerOfTheWeekScreen>();
        potw.myLoading = Child("Loading", potw.gameObject);
        potw.myFailRoot = Child("Fail", potw.gameObject);
        potw.myPlayerRoot = Child("You", potw.gameObject);
        potw.myFriendRoot = Child("Friend", potw.gameObject);
        potw.myOtherRoot = Child("Other", potw.gameObject);
        potw.myNameLabel = GLabel("Name", potw.gameObject);
        potw.myPicture = Picture("Picture", potw.gameObject);
        News.myPlayerOfTheWeekScreen = potw;
        News.myChallengeCenterButton = Child("ChallengeCenterTab", news).AddComponent<OnClickToParent>();
        News.myPlayerOfTheWeekButton = Child("PlayerOfTheWeekTab", news).AddComponent<OnClickToParent>();
        News.myPlayerOfTheWeekRetryButton = Child("Retry", news).AddComponent<PlayerOfTheWeekRetryButton>();
        News.myPlayerOfTheWeekRetryButton.myPlayerOfTheWeekScreen = potw;
        News.myPlayerOfTheWeekRetryButton.myChallengeCenterScreen = center;
        News.myChallengeCenterBG = News.myChallengeCenterButton.gameObject.AddComponent<UISprite>();
        News.myPOTWBG = News.myPlayerOfTheWeekButton.gameObject.AddComponent<UISprite>();
        News.myChallengeCenterNotisObject = Child("ChallengeBadge", news);
        News.myChallengeCenterNotisLabel = GLabel("Count", News.myChallengeCenterNotisObject);
        News.myPotwNotisObject = Child("PotwBadge", news);
        News.myLoginFBObject = Child("LoginHint", news);

        ChallengeSetupScreen = GScreen<ChallengeSetup>("ChallengeSetup");
        GBuildChallengeSetup(ChallengeSetupScreen);

        FriendPicker = GScreen<SelectFriendToChallengePopup>("SelectFriendToChallenge");
        FriendPicker.myPrefab = GFriendRow(prefabs);
        FriendPicker.myGridParent = GGrid(FriendPicker.gameObject, out FriendPicker.myGrid);
        FriendPicker.myDragPanel = FriendPicker.gameObject.AddComponent<UIDraggablePanel>();
        FriendPicker.myCamera = camera;
        FriendPicker.myLoading = Child("Loading", FriendPicker.gameObject);

        Tournament = GScreen<SearchTournament>("SearchTournament");
        GBuildTournament(Tournament);

        // Map pieces: the quick-challenge tile, the Gumbler entry over the map dragger, the badge.
        GameObject map = Inactive("G_Map", null);
        map.AddComponent<MapSwitcher>().myCameraTransform = camera.transform;
        GameObject tile = Child("ChallengeFriendTile", map);
        QuickChallenge = tile.AddComponent<ChallengeFriendButton>();
        QuickChallenge.myActiveObject = Child("Active", tile);
        QuickChallenge.myLockedObject = Child("Locked", tile);
        QuickChallenge.myChildItem = Child("Button", tile).AddComponent<GUI_MapButton>();
        tile.AddComponent<Animation>();
        GameObject gumbler = Child("GumblerInfo", map);
        gumbler.AddComponent<BoxCollider>();
        GumblerInfo = gumbler.AddComponent<VDGumbler_InfoScreen>();
        Child("GumblerOnly", map).AddComponent<VDGumbler_EnableIfGumbler>();
        GameObject badge = Child("ChallengeCountBadge", map);
        GLabel("Count", badge);
        ChallengeBadge = badge.AddComponent<ActivateOnChallenge>();
        map.SetActive(true);
        QuickChallenge.Init(0);

        // Popups of this area: the player of the week, leaving a running tournament, the exit text.
        AD_Popup_Potw potwPopup = AnimatedPopup<AD_Popup_Potw>(PopUpScreen.PUS_PLAYER_OF_THE_WEEK.ToString(), null);
        PlayerOfTheWeekPopup potwName = Child("Content", potwPopup.gameObject).AddComponent<PlayerOfTheWeekPopup>();
        potwName.myPopup = potwPopup;
        potwName.myNameLabel = GLabel("Name", potwName.gameObject);
        Popups[PopUpScreen.PUS_PLAYER_OF_THE_WEEK] = potwPopup;
        AD_Animation leave = AnimatedPopup<AD_Animation>(PopUpScreen.PUS_LEAVE_TOURNAMENT.ToString(), null);
        Child("Confirm", leave.gameObject).AddComponent<GUI_Leave_Tournament_Popup_Button>().myTournament = Tournament;
        Popups[PopUpScreen.PUS_LEAVE_TOURNAMENT] = leave;
        GumblerExitText = Inactive("ExitOnGoingMatch", null);
        GumblerExitText.AddComponent<VDGumbler_ExitOnGoingMatch>().myDesctiptionLabel = GLabel("Description", GumblerExitText);

        // The flows' states that show these screens (and the message a state sends on entry).
        const PMMessageType none = PMMessageType.NR_OF_MESSAGE_TYPES;
        GFlow(GUI_FlowFsm.FSM_MAIN, "MapToAchievements", Achievements.gameObject, none);
        GFlow(GUI_FlowFsm.FSM_MAIN, "MapToLeaderboard", board, PMMessageType.PM_LEADERBOARD_ACTIVATE);
        GFlow(GUI_FlowFsm.FSM_MAIN, "MapToPlayerOfTheWeek", news, PMMessageType.PM_PLAYER_OF_THE_WEEK_ACTIVATE);
        GFlow(GUI_FlowFsm.FSM_MAIN, "GlobalToStartChallenge", null, none);
        GFlow(GUI_FlowFsm.FSM_MAIN, "GlobalToGumblerScreen", null, none);
        GFlow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND, "SelectFriend", FriendPicker.gameObject, none);
        GFlow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND, "ChallengeSetup", ChallengeSetupScreen.gameObject, none);
        GFlow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND, "StartChallenge", null, none);
        GFlow(GUI_FlowFsm.FSM_BETTING, "FindTournament", Tournament.gameObject, PMMessageType.PM_FIND_TOURNAMENT);
        GFlow(GUI_FlowFsm.FSM_BETTING, "ContinueTournament", Tournament.gameObject, PMMessageType.PM_CONTINUE_TOURNAMENT);
        GFlow(GUI_FlowFsm.FSM_BETTING, "LeaveTournament", null, none);
        GFlow(GUI_FlowFsm.FSM_BETTING, "QuickLeave", null, none);
    }

    // A manager on its own object (the plug-ins call the receivers by object name).
    // A screen: active in the scene's first frame (its first enable and Start), then hidden until
    // its flow state shows it.
    static T GScreen<T>(string name) where T : Component
    {
        GameObject go = Inactive(name, null);
        T screen = go.AddComponent<T>();
        EngineHost.Post(() =>
        {
            go.SetActive(true);
            EngineHost.Post(() => go.SetActive(false));
        });
        return screen;
    }

    static UILabel GLabel(string name, GameObject parent) { return Child(name, parent).AddComponent<UILabel>(); }

    static Transform GGrid(GameObject parent, out UIGrid grid)
    {
        GameObject go = Child("Grid", parent);
        grid = go.AddComponent<UIGrid>();
        return go.transform;
    }

    static void GAnchors(GameObject row, out UIAnchor left, out UIAnchor right)
    {
        left = Child("Left", row).AddComponent<UIAnchor>();
        right = Child("Right", row).AddComponent<UIAnchor>();
    }

    static GameObject GAchievementRow(GameObject prefabs)
    {
        GameObject row = Child("AchievementRow", prefabs);
        AchievementPrefab entry = row.AddComponent<AchievementPrefab>();
        entry.myTitle = GLabel("Title", row);
        entry.myDescr = GLabel("Description", row);
        entry.myStar = Child("Star", row);
        entry.myRenderer = Child("Badge", row).AddComponent<MeshRenderer>();
        entry.myDefaultTexture = new Texture2D();
        GAnchors(row, out entry.myLeftUIAnchor, out entry.myRightUIAnchor);
        return row;
    }

    static GameObject GLeaderboardRow(GameObject prefabs)
    {
        GameObject row = Child("LeaderboardRow", prefabs);
        LeaderboardEntry entry = row.AddComponent<LeaderboardEntry>();
        entry.myName = GLabel("Name", row);
        entry.myRankName = GLabel("RankName", row);
        entry.myLevel = GLabel("Level", row);
        entry.myPosition = GLabel("Position", row);
        entry.myScore = GLabel("Score", row);
        entry.myPlayerHighlight = Child("PlayerHighlight", row);
        entry.myPicture = Picture("Picture", row);
        GUI_Profile_Button info = entry.myPicture.gameObject.AddComponent<GUI_Profile_Button>();
        info.myClickedPicture = entry.myPicture;
        info.myInfoIcon = Child("InfoIcon", entry.myPicture.gameObject);
        entry.myPicture.myProfileButton = info;
        GAnchors(row, out entry.myLeftUIAnchor, out entry.myRightUIAnchor);
        return row;
    }

    static void GLeaderboardTab(string name, bool global)
    {
        GUI_GlobalLeaderboardButton tab = Child(name, Leaderboard.gameObject).AddComponent<GUI_GlobalLeaderboardButton>();
        tab.myActivate = global;
        tab.myLeaderboard = Leaderboard;
    }

    static GameObject GChallengeRow(GameObject prefabs)
    {
        GameObject row = Child("ChallengeRow", prefabs);
        ChallengeCenterEntry entry = row.AddComponent<ChallengeCenterEntry>();
        entry.myActiveTitle = Child("ActiveTitle", row);
        entry.myCompletedTitle = Child("CompletedTitle", row);
        entry.myRowRoot = Child("Row", row);
        entry.myName = GLabel("Name", entry.myRowRoot);
        entry.myPicture = Picture("Picture", entry.myRowRoot);
        entry.myPlayButton = GChallengeButton("Play", entry.myRowRoot);
        entry.myInProgress = Child("InProgress", entry.myRowRoot);
        entry.myCollectButton = GChallengeButton("Collect", entry.myRowRoot);
        entry.myChallengeButton = GChallengeButton("Challenge", entry.myRowRoot);
        entry.myGivenUp = Child("GivenUp", entry.myRowRoot);
        return row;
    }

    static GameObject GChallengeButton(string name, GameObject parent)
    {
        GameObject button = Child(name, parent);
        button.AddComponent<OnClickToParent>();
        return button;
    }

    static GameObject GFriendRow(GameObject prefabs)
    {
        GameObject row = Child("FriendRow", prefabs);
        SelectFriendEntry entry = row.AddComponent<SelectFriendEntry>();
        entry.myFriendRoot = Child("Friend", row);
        entry.myTitleRoot = Child("TitleRoot", row);
        entry.myTitle = GLabel("Title", entry.myTitleRoot);
        entry.myName = GLabel("Name", entry.myFriendRoot);
        GAnchors(row, out entry.myLeftUIAnchor, out entry.myRightUIAnchor);
        entry.myChallengeButton = GFriendButton("Challenge", entry);
        entry.myChallengeButtonLabel = entry.myChallengeButton.GetComponent<SelectedFriendButton>().myLabel;
        entry.myInProgress = Child("InProgress", entry.myFriendRoot);
        entry.myInviteButton = GFriendButton("Invite", entry);
        entry.myProfilePic = Picture("Picture", entry.myFriendRoot).myMeshRenderer;
        return row;
    }

    static GameObject GFriendButton(string name, SelectFriendEntry entry)
    {
        GameObject button = Child(name, entry.myFriendRoot);
        SelectedFriendButton click = button.AddComponent<SelectedFriendButton>();
        click.myEntry = entry;
        click.myLabel = GLabel("Label", button);
        return button;
    }

    static void GBuildChallengeSetup(ChallengeSetup setup)
    {
        GameObject root = setup.gameObject;
        setup.myCourtList = new List<string>();
        foreach (CourtData court in Init.myCourts) setup.myCourtList.Add(court.mySceneName);
        setup.myBetButtons = new List<BetButton>();
        for (int i = 0; i < 4; i++)
        {
            GameObject go = Child("Bet" + i, root);
            go.AddComponent<BoxCollider>();
            go.AddComponent<UIButtonColor>().tweenTarget = Child("Background", go);
            go.GetComponent<UIButtonColor>().tweenTarget.AddComponent<UIWidget>();
            BetButton bet = go.AddComponent<BetButton>();
            bet.myChallengeSetup = setup;
            bet.myCoinLabel = GLabel("Coins", go);
            bet.myIsAllIn = i == 3;
            setup.myBetButtons.Add(bet);
        }
        setup.myOnClickToParent = Child("Start", root).AddComponent<OnClickToParent>();
        setup.my1ButtonAccept = Child("Accept", root).AddComponent<OnClickToParent>();
        setup.my2ButtonAccept = Child("AllIn", root).AddComponent<OnClickToParent>();
        setup.myBuyMoreButton = Child("BuyMore", root).AddComponent<OnClickToParent>();
        setup.myCustomBetButton = Child("CustomBet", root).AddComponent<CustomBetButton>();
        setup.myCustomBetButton.myChallengeSetup = setup;
        setup.myTitleLabel = GLabel("Title", root);
        setup.myPlayerName = GLabel("PlayerName", root);
        setup.myOpponentName = GLabel("OpponentName", root);
        setup.myBuyOrAllinLabel = GLabel("BuyOrAllIn", root);
        setup.myDontHaveEnoughLabel = GLabel("DontHaveEnough", root);
        setup.myAcceptChallengeLabel = GLabel("AcceptChallenge", root);
        setup.myPlaceBetLabel = GLabel("PlaceBet", root);
        setup.myPlayerPicture = Picture("PlayerPicture", root);
        setup.myOpponentPicture = Picture("OpponentPicture", root);
        setup.myCoinLabels = new List<UILabel> { GLabel("AcceptCoins", root), GLabel("BetCoins", root) };
        setup.mySetupAmount = new List<GameObject> { Child("AcceptAmount", root), Child("BetAmount", root) };
        setup.myAcceptRoots = new List<GameObject> { Child("AcceptRoot", root), Child("BuyMoreRoot", root) };
    }

    static void GBuildTournament(SearchTournament tournament)
    {
        GameObject root = tournament.gameObject;
        tournament.myScaleDown = new List<Transform> { Child("Intro", root).transform };
        tournament.myBaseSlots = new List<BaseTierSlot>();
        tournament.myNormalSlots = new List<NormalTierSlot>();
        for (int i = 0; i < 8; i++) tournament.myBaseSlots.Add(GSlot(new BaseTierSlot(), "Base" + i, root));
        for (int i = 0; i < 6; i++)
        {
            NormalTierSlot slot = GSlot(new NormalTierSlot(), "Tier" + i, root);
            slot.myName = GLabel("Name", slot.myPicture.gameObject);
            tournament.myNormalSlots.Add(slot);
        }
        GameObject sparks = Child("Particles", root);
        sparks.AddComponent<ParticleSystem>();
        tournament.myParticles = root.AddComponent<Animation_Particles>();
        tournament.myParticles.myParticles = new[] { sparks };
        tournament.myCountdown = Child("Countdown", root).AddComponent<CountDown>();
        tournament.myCountdown.myLabel = tournament.myCountdown.gameObject.AddComponent<UILabel>();
        tournament.myAnimation = root.AddComponent<Animation>();
        tournament.myAnimation.AddClip("Bracket", 1f);
        tournament.myLoading = Child("Loading", root);
        tournament.myLeaveButton = Child("Leave", root);
        tournament.myLeaveButton.AddComponent<GUI_Leave_Tournament_Button>().myTournament = tournament;
        tournament.myBackButton = Child("Back", root);
        tournament.myPrize = GLabel("Prize", root);
    }

    static T GSlot<T>(T slot, string name, GameObject parent) where T : TierSlot
    {
        slot.myPicture = Picture(name, parent);
        slot.myLevel = GLabel("Level", slot.myPicture.gameObject);
        slot.myMatchStatus = GLabel("Status", slot.myPicture.gameObject);
        slot.myMedal = Child("Medal", slot.myPicture.gameObject);
        return slot;
    }

    // On the event (from any state) the flow enters its state, which shows the screen (if any)
    // while it lasts and sends its message on entry.
    static void GFlow(GUI_FlowFsm flow, string eventName, GameObject screen, PMMessageType message)
    {
        if (screen != null) Flows[flow].AddAction(eventName, new GShowScreen(screen, message));
        Flows[flow].AddTransition(null, eventName, eventName);
    }
}

// A state of a flow's graph that shows a screen while the state lasts and sends a message on entry.
public class GShowScreen : FsmStateAction
{
    readonly GameObject myScreen;
    readonly PMMessageType myMessage;

    public GShowScreen(GameObject screen, PMMessageType message)
    {
        myScreen = screen;
        myMessage = message;
    }

    public override void OnEnter()
    {
        myScreen.SetActive(true);
        if (myMessage != PMMessageType.NR_OF_MESSAGE_TYPES) Postmaster.GetInstance().SendMessage(myMessage);
    }

    public override void OnExit()
    {
        myScreen.SetActive(false);
    }
}
