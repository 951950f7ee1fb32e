/*
 * Drives the friend-challenge features end to end through the shared G_Base helpers. Each test
 * seeds players and challenges, sends flow events or OnClick messages, lets the engine step until
 * a condition holds, and then checks the screens, MatchData and the stored prefs. Rows are read
 * from a grid parent by index, so the assertions depend on the section order each screen builds.
 * Watch collects the loading-screen messages so a test can assert their exact on/off order.
 * BackendDown is set before actions expected to fail, so the refresh, quick-challenge and upload
 * tests can see failure before success.
 */
using System.Collections.Generic;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;

// Friend challenges: the Challenge Center, the friend picker, challenge setup with its bets, the
// quick challenge from the map and the upload queue.
public class G_ChallengeTests : G_Base
{
    // G6, G13 (challenge tab), G5 (received challenge, too few coins, unknown opponent), G18.
    [Fact]
    public void ChallengeCentreListsChallengesAndPlaysAReceivedOne()
    {
        Start();
        string me = NewId("me"), anna = NewId("anna"), bert = NewId("bert");
        // Anna and Bert are both installed friends. The seeds give one challenge received from
        // Anna and one sent to Bert. A third from Bert carries the player as its fourth argument
        // and ends up as the collect row in the completed section.
        FacebookPlayer(me, "Me", (anna, "Anna A", true), (bert, "Bert B", true));
        SeedChallenge(anna, me, 200);
        SeedChallenge(me, bert, 100);
        SeedChallenge(bert, me, 300, me);
        // Started before the screen opens so every loading on/off message of this flow is captured
        // in order.
        List<object> loading = Watch(PMMessageType.PM_LOADING_SCREEN);

        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");
        ChallengeCenterScreen center = Scene.News.myChallengeCenterScreen;
        // The list arrives asynchronously, so the assertions wait until the centre's loading
        // indicator is off.
        Until(() => !center.myLoading.activeSelf);

        Assert.Equal("BUTTON_Bar_Selected", Scene.News.myChallengeCenterBG.spriteName);
        Assert.False(Scene.News.myLoginFBObject.activeSelf);
        Assert.True(center.myHaveChallenges.activeSelf);
        List<ChallengeCenterEntry> rows = Rows<ChallengeCenterEntry>(center.myGridParent);
        // Five rows: the active-section title, Anna's received challenge, Bert's in-progress one,
        // the completed-section title, then the collect row. Every index below depends on this
        // order.
        Assert.Equal(5, rows.Count);
        Assert.True(rows[0].myActiveTitle.activeSelf);
        Assert.Equal(ChallengeButtonState.CBS_RECIVED, rows[1].CurretnState());
        Assert.Equal("Anna A", rows[1].myName.text);
        Assert.Equal(ChallengeButtonState.CBS_IN_PROGRESS, rows[2].CurretnState());
        Assert.Equal("Bert B", rows[2].myName.text);
        Assert.True(rows[3].myCompletedTitle.activeSelf);
        Assert.Equal(ChallengeButtonState.CBS_COLLECT, rows[4].CurretnState());
        Assert.Equal("Bert B", rows[4].myName.text); // the other party of a challenge the player received
        // The picture loads on its own, and the ProfilePicture material is only in place once
        // loading stops.
        Until(() => !rows[1].myPicture.GetIsLoading());
        Assert.Equal("ProfilePicture", rows[1].myPicture.myMeshRenderer.material.name);

        // Playing a received challenge switches the challenge-friend flow to setup and copies
        // Anna's id, first name and bet into MatchData.
        rows[1].myPlayButton.SendMessage("OnClick");

        Assert.Equal("ChallengeSetup", Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).ActiveStateName);
        Assert.Equal(LevelType.LT_RECIVED_CHALLENGE, MatchData.myCurrentLevelType);
        Assert.Equal(anna, MatchData.myOpponentChallengeData.myFBID);
        // Only the first word of the name is kept: "Anna A" becomes "Anna".
        Assert.Equal("Anna", MatchData.myOpponentChallengeData.myName);
        Assert.Equal(200, MatchData.myOpponentChallengeData.myBetAmount);
        // Accepting posts an AcceptedFriendChallenge event with the device model and raises a
        // persisted counter from 0 to 1.
        CountlyEvent accepted = Countly.Instance.PostedEvents.Find(e => e.Key == "AcceptedFriendChallenge");
        Assert.Equal(SystemInfo.deviceModel, accepted.Segmentation["DeviceModel"]);
        Assert.Equal(1, NordeRen.UserPrefs.GetInt("NrFriendChallengesAccepted", 0));

        // No coins: the buy-more root; the opponent has no save, so loading is switched off.
        ChallengeSetup setup = Scene.ChallengeSetupScreen;
        // The player was given no coins, so accept root 1, the buy-more one, is active, and the
        // amount shown is Anna's 200.
        Assert.True(setup.myAcceptRoots[1].activeSelf);
        Assert.Equal("200", setup.CurrentAmount());
        // Anna has no seeded save, so her lookup ends with loading switched off. Pressing accept
        // before that would race the lookup.
        Until(() => loading.Contains(false));
        setup.my2ButtonAccept.SendMessage("OnClick");
        // One step lets the popup request reach the popup screen.
        EngineHost.Step();
        Assert.True(Shown(PopUpScreen.PUS_NO_COINS));
    }

    // G6: every 10 s while shown a changed list is rebuilt; three active challenges to a friend
    // block another; hiding clears the rows; a guest sees the login root; errors the fail root.
    [Fact]
    public void ChallengeCentreRefreshesWhileShownAndFailsOnErrors()
    {
        Start();
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");
        ChallengeCenterScreen center = Scene.News.myChallengeCenterScreen;
        // Before any Facebook login the centre shows the login root and no spinner.
        Assert.True(center.myLoginRoot.activeSelf);
        Assert.False(center.myLoading.activeSelf);
        Assert.True(Scene.News.myLoginFBObject.activeSelf);

        string me = NewId("me"), cleo = NewId("cleo");
        FacebookPlayer(me, "Me", (cleo, "Cleo C", true));
        SeedChallenge(me, cleo, 50);
        // After logging in, the retry button reloads the list: the section title plus the one
        // challenge to Cleo makes two rows.
        Scene.News.myPlayerOfTheWeekRetryButton.SendMessage("OnClick");
        Until(() => Rows<ChallengeCenterEntry>(center.myGridParent).Count == 2);
        // One active challenge to Cleo does not block another.
        Assert.False(center.HasAChallengeActive(me, cleo));

        SeedChallenge(me, cleo, 60);
        SeedChallenge(me, cleo, 70);
        // Taken as nine seconds at 30 steps each, this stays short of the 10 s refresh, so the two
        // new challenges are not listed yet.
        EngineHost.Run(30 * 9);
        Assert.Equal(2, Rows<ChallengeCenterEntry>(center.myGridParent).Count);
        // The next refresh brings the title plus three challenges.
        Until(() => Rows<ChallengeCenterEntry>(center.myGridParent).Count == 4);
        Assert.True(center.HasAChallengeActive(me, cleo));
        ChallengeCenterEntry row = Rows<ChallengeCenterEntry>(center.myGridParent)[1];
        // With three active challenges to Cleo, the challenge button does nothing and the flow
        // never reaches setup.
        row.myChallengeButton.SendMessage("OnClick");
        Assert.NotEqual("ChallengeSetup", Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).ActiveStateName);

        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToAchievements");
        // Switching to another map screen clears the centre's rows.
        Assert.Empty(Rows<ChallengeCenterEntry>(center.myGridParent));

        // With the server failing, reopening ends on the fail root with the spinner off.
        BackendDown(true);
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");
        Until(() => center.myFailRoot.activeSelf);
        Assert.False(center.myLoading.activeSelf);
    }

    // G6: a refresh that brings a changed list keeps the new-challenge button; one that brings
    // no challenges takes the old rows away with the no-challenges notice.
    [Fact]
    public void ChallengeCentreRefreshKeepsTheNewButtonAndEmptiesTheList()
    {
        Start();
        string me = NewId("me"), jon = NewId("jon");
        FacebookPlayer(me, "Me", (jon, "Jon J", true));
        SeedChallenge(me, jon, 50);
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");
        ChallengeCenterScreen center = Scene.News.myChallengeCenterScreen;
        // The title plus the one challenge to Jon.
        Until(() => Rows<ChallengeCenterEntry>(center.myGridParent).Count == 2);

        // There is no navigation here: the periodic refresh alone must pick up the second
        // challenge.
        SeedChallenge(me, jon, 60);
        Until(() => Rows<ChallengeCenterEntry>(center.myGridParent).Count == 3);
        // The new-challenge button stays visible after the list is rebuilt.
        Assert.True(center.myNewChallenge.activeSelf);

        // A fresh user id has no challenges on the server. The next refresh therefore gets an
        // empty list and must remove the old rows and show the no-challenges notice.
        RootSingleton.instance.CurrentPlayer.myUser.myUserID = NewId("none");
        Until(() => center.myNoChallenges.activeSelf);
        Assert.Empty(Rows<ChallengeCenterEntry>(center.myGridParent));
        Assert.False(center.myHaveChallenges.activeSelf);
    }

    // G5: accepting after the opponent lookup came back empty hides the loading screen again.
    [Fact]
    public void AcceptingWithoutOpponentDataEndsTheLoading()
    {
        Start();
        FacebookPlayer(NewId("me"), "Me", (NewId("kim"), "Kim K", true));
        ThePlayer.AddCoins(500, false);
        List<object> loading = Watch(PMMessageType.PM_LOADING_SCREEN);
        // MatchData is filled the way the friend picker does before setup opens. Kim has no seeded
        // player, so the opponent lookup finds nothing.
        MatchData.myCurrentLevelType = LevelType.LT_CHALLENGE_FRIEND;
        MatchData.myOpponentChallengeData.myName = "Kim";
        MatchData.myOpponentChallengeData.myFBID = NewId("kim");
        Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("ChallengeSetup");
        // Setup's own lookup ends with loading off.
        Until(() => loading.Contains(false));

        Scene.ChallengeSetupScreen.myOnClickToParent.SendMessage("OnClick");
        EngineHost.Run(30);
        // The full sequence: off after setup's lookup, on when accept is pressed, off again
        // because there is no opponent data to start with.
        Assert.Equal(new object[] { false, true, false }, loading);
        // The flow never receives the start event.
        Assert.NotEqual("StartChallenge", Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).LastEvent);
    }

    // G5, G3: bets from the court's entry fees, the first pressed, another picked, then the start
    // once the opponent's data is in.
    [Fact]
    public void ChallengeSetupPlacesABetAndStartsTheChallenge()
    {
        Start();
        string me = NewId("me"), dora = NewId("dora");
        FacebookPlayer(me, "Me Myself", (dora, "Dora D", true));
        // Dora has a seeded player, so the opponent-data lookup has something to find.
        SeedPlayer(dora, "Dora D", true, 50, 400, 0);
        ThePlayer.AddCoins(1000, false);
        // The court scene and the entry fees of COURT_1_1, COURT_1_2 and COURT_1_3 feed the bet
        // buttons.
        RootSingleton.instance.CurrentSceneToLoad = "Court_Street";
        NordeRen.ServerPrefs.SetInt("COURT_1_1_entryfee", 300);
        NordeRen.ServerPrefs.SetInt("COURT_1_2_entryfee", 100);
        NordeRen.ServerPrefs.SetInt("COURT_1_3_entryfee", 200);
        List<object> loading = Watch(PMMessageType.PM_LOADING_SCREEN);
        MatchData.myCurrentLevelType = LevelType.LT_CHALLENGE_FRIEND;
        MatchData.myOpponentChallengeData.myName = "Dora";
        MatchData.myOpponentChallengeData.myFBID = dora;

        Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("ChallengeSetup");
        ChallengeSetup setup = Scene.ChallengeSetupScreen;
        // A few steps let setup read the fees and build its buttons.
        EngineHost.Run(5);

        // Names are cut to the first word: "Me Myself" shows as "Me".
        Assert.Equal("Me", setup.myPlayerName.text);
        Assert.Equal("Dora", setup.myOpponentName.text);
        Assert.True(setup.mySetupAmount[1].activeSelf);
        // Fees 300, 100 and 200 appear sorted as 100, 200, 300, and the fourth button has no
        // label.
        Assert.Equal(new[] { "100", "200", "300", "" }, setup.myBetButtons.ConvertAll(b => b.myCoinLabel.text));
        // The cheapest bet, 100, is preselected, and its collider is off so it cannot be pressed
        // again.
        Assert.Equal(100, MatchData.myChallengeFee);
        Assert.False(setup.myBetButtons[0].GetComponent<BoxCollider>().enabled);

        // Picking the third button sets both fee and amount to 300 and re-enables the first
        // button.
        setup.myBetButtons[2].SendMessage("OnClick");
        Assert.Equal(300, MatchData.myChallengeFee);
        Assert.Equal("300", setup.CurrentAmount());
        Assert.True(setup.myBetButtons[0].GetComponent<BoxCollider>().enabled);
        // The chosen button's tween target keeps the pressed colour, which marks the selection.
        Assert.Equal(setup.myBetButtons[2].GetComponent<UIButtonColor>().pressed, setup.myBetButtons[2].GetComponent<UIButtonColor>().tweenTarget.GetComponent<UIWidget>().color);

        object opponent = null;
        // Start only once the opponent's PlayerID is Dora's. Otherwise accept takes the no-data
        // path of the previous test.
        Until(() => RootSingleton.instance.CurrentMatchInfo.myOpponentData?.TryGetValue("PlayerID", out opponent) == true && (string)opponent == dora);
        setup.myOnClickToParent.SendMessage("OnClick");
        Until(() => Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).LastEvent == "StartChallenge");
        // Dora has data, so loading is switched on once and never switched off before the start.
        Assert.Equal(new object[] { true }, loading);
        // The level key is the court whose fee was chosen: 300 belongs to COURT_1_1.
        Assert.Equal("COURT_1_1", MatchData.myCurrentLevelKey);
        // 1000 coins minus the 300 bet leaves 700.
        Assert.Equal(700, ThePlayer.GetCurrentCoinAmount());
    }

    // G4: a typed bet is clamped to [25, coins]; cancelled or non-numeric input changes nothing.
    [Fact]
    public void CustomBetIsClampedToTheCoins()
    {
        Start();
        FacebookPlayer(NewId("me"), "Me", (NewId("eve"), "Eve E", true));
        ThePlayer.AddCoins(500, false);
        MatchData.myCurrentLevelType = LevelType.LT_CHALLENGE_FRIEND;
        MatchData.myOpponentChallengeData.myName = "Eve";
        MatchData.myOpponentChallengeData.myFBID = NewId("eve");
        Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("ChallengeSetup");
        ChallengeSetup setup = Scene.ChallengeSetupScreen;
        EngineHost.Run(5);

        // Each case is (typed text, cancelled, expected fee), and each starts from the previous
        // fee. 9999 clamps down to the 500 coins, and 7 clamps up to 25. The cancelled 300 keeps
        // 25, and so does the non-numeric text.
        foreach (var typed in new[] { ("9999", false, 500), ("7", false, 25), ("300", true, 25), ("many", false, 25) })
        {
            setup.myCustomBetButton.SendMessage("OnClick");
            TouchScreenKeyboard keyboard = TouchScreenKeyboard.lastOpened;
            // The keyboard opens holding the current amount.
            Assert.Equal(setup.CurrentAmount(), keyboard.text);
            keyboard.text = typed.Item1;
            keyboard.wasCanceled = typed.Item2;
            keyboard.done = true;
            // One step lets setup read the finished keyboard.
            EngineHost.Step();
            Assert.Equal(typed.Item3, MatchData.myChallengeFee);
        }
        // A typed bet drops the preset choice, so the first bet button can be pressed again.
        Assert.True(setup.myBetButtons[0].GetComponent<BoxCollider>().enabled);
    }

    // G11: installed friends to challenge (in progress at three active challenges), the others to
    // invite; the picture shows only inside the trigger; hiding clears the list.
    [Fact]
    public void FriendPickerListsFriendsToChallengeOrInvite()
    {
        Start();
        string me = NewId("me"), fay = NewId("fay"), gus = NewId("gus"), hal = NewId("hal");
        FacebookPlayer(me, "Me", (fay, "Fay F", true), (gus, "Gus G", true), (hal, "Hal H", false));
        // Three active challenges to Fay put her row in progress instead of challengeable.
        for (int i = 0; i < 3; i++) SeedChallenge(me, fay, 50);

        Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("SelectFriend");
        Until(() => !Scene.FriendPicker.myLoading.activeSelf);

        List<SelectFriendEntry> rows = Rows<SelectFriendEntry>(Scene.FriendPicker.myGridParent);
        // Rows 1, 2 and 4 are Fay, Gus and Hal. Hal has not installed the app, so he is listed to
        // invite. Rows 0 and 3 are not checked.
        Assert.Equal(5, rows.Count);
        Assert.True(rows[1].myInProgress.activeSelf);
        Assert.True(rows[2].myChallengeButton.activeSelf);
        Assert.True(rows[4].myInviteButton.activeSelf);
        Assert.Equal("Hal H", rows[4].myName.text);

        // The collider's name, AchievementTrigger, is what the row's trigger handlers receive. The
        // picture is enabled only between enter and exit.
        BoxCollider trigger = new GameObject("AchievementTrigger").AddComponent<BoxCollider>();
        rows[2].SendMessage("OnTriggerEnter", trigger);
        Assert.True(rows[2].myProfilePic.enabled);
        rows[2].SendMessage("OnTriggerExit", trigger);
        Assert.False(rows[2].myProfilePic.enabled);

        // Inviting adds exactly one app invite.
        int invites = FacebookSettings.appInvites.Count;
        rows[4].myInviteButton.SendMessage("OnClick");
        Assert.Equal(invites + 1, FacebookSettings.appInvites.Count);

        // Challenging Gus fills MatchData with his first name and id, opens setup, and clears the
        // picker's rows.
        rows[2].myChallengeButton.SendMessage("OnClick");
        Assert.Equal(LevelType.LT_CHALLENGE_FRIEND, MatchData.myCurrentLevelType);
        Assert.Equal("Gus", MatchData.myOpponentChallengeData.myName);
        Assert.Equal(gus, MatchData.myOpponentChallengeData.myFBID);
        Assert.Equal("ChallengeSetup", Flow(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).ActiveStateName);
        Assert.Empty(Rows<SelectFriendEntry>(Scene.FriendPicker.myGridParent));
    }

    // G7: a failed request frees the button; the next click finds the opponent and starts.
    [Fact]
    public void QuickChallengeFindsAnOpponentAfterAFailedTry()
    {
        Start();
        // The quick-challenge opponent. The 500 seeded here comes back as the challenge fee.
        SeedPlayer("123456789", "Quick Q", false, 60, 500, 0);
        ThePlayer.AddCoins(800, false);
        List<object> loading = Watch(PMMessageType.PM_LOADING_SCREEN);
        GameObject button = Scene.QuickChallenge.myChildItem.gameObject;

        // With the server failing, the click shows and then hides loading, leaving the button free
        // for another click.
        BackendDown(true);
        button.SendMessage("OnClick");
        Until(() => loading.Count == 2);
        Assert.Equal(new object[] { true, false }, loading);

        BackendDown(false);
        button.SendMessage("OnClick");
        // The second click finds the seeded player and starts through the global start event.
        Until(() => Flow(GUI_FlowFsm.FSM_MAIN).LastEvent == "GlobalToStartChallenge");
        MatchInfo match = RootSingleton.instance.CurrentMatchInfo;
        Assert.Equal("123456789", match.myOpponentData["PlayerID"]);
        Assert.Equal(500, MatchData.myChallengeFee);
        // The pot holds both stakes, 2 × 500 = 1000, and the player's 800 coins drop to 300.
        Assert.Equal(1000, match.myPot);
        Assert.Equal(300, ThePlayer.GetCurrentCoinAmount());
        Assert.Equal("COURT_1_LT_CHALLENGE_FRIEND", MatchData.myCurrentLevelKey);
    }

    // G12: the queue persists, survives a failed upload, and is sent and emptied on resume.
    [Fact]
    public void UploadQueueKeepsChallengesUntilTheyAreStored()
    {
        Start();
        string me = NewId("me"), ivy = NewId("ivy");
        SendChallengesController queue = RootSingleton.instance.mySendChallengesController;
        // An entry with sender, receiver and an empty winner is queued and is stored at once under
        // ChallegeFriends in PlayerPrefs.
        queue.AddChallengeFriend(new Dictionary<string, object> { { "senderID", me }, { "reciverID", ivy }, { "winner", "" } });
        Assert.Contains(ivy, PlayerPrefs.GetString("ChallegeFriends"));

        BackendDown(true);
        queue.Send();
        // The private myIsActive flag is read by reflection to tell when the failed attempt is
        // over. The entry must still be stored afterwards.
        FieldInfo sending = typeof(SendChallengesController).GetField("myIsActive", BindingFlags.NonPublic | BindingFlags.Instance);
        Until(() => !(bool)sending.GetValue(queue));
        Assert.Contains(ivy, PlayerPrefs.GetString("ChallegeFriends"));

        BackendDown(false);
        // A resume sends the queue, and the stored list reads "[]" once the upload has succeeded.
        Object.FindObjectOfType<AdsController>().SendMessage("OnApplicationPause", false);
        Until(() => PlayerPrefs.GetString("ChallegeFriends") == "[]");
        // Logging in only afterwards proves the challenge came from the server: the centre lists
        // it as in progress.
        FacebookPlayer(me, "Me", (ivy, "Ivy I", true));
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");
        Transform grid = Scene.News.myChallengeCenterScreen.myGridParent;
        Until(() => Rows<ChallengeCenterEntry>(grid).Count == 2);
        Assert.Equal(ChallengeButtonState.CBS_IN_PROGRESS, Rows<ChallengeCenterEntry>(grid)[1].CurretnState());
    }

    // G12: a challenge queued while the upload is under way stays queued for the next one.
    [Fact]
    public void UploadQueueKeepsAChallengeAddedWhileSending()
    {
        Start();
        string me = NewId("me"), lou = NewId("lou"), max = NewId("max");
        SendChallengesController queue = RootSingleton.instance.mySendChallengesController;
        queue.AddChallengeFriend(new Dictionary<string, object> { { "senderID", me }, { "reciverID", lou }, { "winner", "" } });
        queue.Send();
        // One step lets the upload start before Max's challenge is added, so his entry arrives
        // during the send.
        EngineHost.Step();
        queue.AddChallengeFriend(new Dictionary<string, object> { { "senderID", me }, { "reciverID", max }, { "winner", "" } });

        // Lou's entry leaves the queue when its upload finishes, while Max's entry stays for the
        // next send.
        Until(() => !PlayerPrefs.GetString("ChallegeFriends").Contains(lou));
        Assert.Contains(max, PlayerPrefs.GetString("ChallegeFriends"));
    }
}
