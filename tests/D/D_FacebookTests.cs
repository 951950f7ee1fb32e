using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Prime31;
using Servers;
using UnityEngine;
using Xunit;

// D12-D16, D23, D24: shares, invites, the player of the week, pictures, opponents' data and the
// admin and debug tools.
public class D_FacebookTests : D_Base
{
    static FacebookOrganizer Organizer { get { return FacebookOrganizer.GetInstance(); } }

    // Launches as a Facebook player with these friends (id, name, installed) and waits for the sync.
    static void LaunchOnFacebook(string id, params (string id, string name, bool installed)[] friends)
    {
        SavedPlayer(id, true);
        FacebookUser(id, "Me " + id);
        FacebookSettings.sessionOpen = true;
        foreach (var f in friends) FacebookSettings.friends.Add(new FacebookSettings.Friend(f.id, f.name, f.installed));
        StartGame();
        RunSyncs();
    }

    // D12: a Facebook player's share opens the share dialog at once; a guest's is kept, the
    // "needs Facebook" popup asks him to log in, and its cancel button drops the share.
    [Fact]
    public void ShareNowOrKeepItForLater()
    {
        LaunchOnFacebook("fb-12");
        GUI_FB_Share_Button share = new GameObject("Share").AddComponent<GUI_FB_Share_Button>();
        share.myCaption = "Caption";
        share.myDescription = "Text";

        Tap(share);
        Dictionary<string, object> posted = Assert.Single(FacebookSettings.shareDialogs);
        Assert.Equal("Text", posted["description"]);
        Assert.Equal("Caption", posted["title"]);
        Assert.Equal("sd_generic", posted["reference"]);
        Assert.Equal("sd_generic", PlayerPrefs.GetString("fb_lastref"));

        Organizer.Logout(false);
        Tap(share);
        Assert.True(Organizer.IsShowShareAfterFBLogin());
        Assert.True(Shown(PopUpScreen.PUS_NEED_FACEBOOK));
        Tap(Scene.Popups[PopUpScreen.PUS_NEED_FACEBOOK].transform.Find("Cancel"));
        Assert.False(Organizer.IsShowShareAfterFBLogin());
        Assert.Single(FacebookSettings.shareDialogs);
    }

    // D13: only a Facebook player invites friends.
    [Fact]
    public void OnlyAFacebookPlayerInvites()
    {
        LaunchOnFacebook("fb-13", ("fb-13f", "Friend", false));

        Organizer.InviteFriend("Join me", "Invite", "fb-13f");
        Organizer.Logout(false);
        Organizer.InviteFriend("Join me", "Invite", "fb-13f");

        Assert.Single(FacebookSettings.appInvites);
    }

    // D14, D12, D24: a friend is the new player of the week: the welcome screen's check brings the
    // popup naming him and its share, the News screen's badge and its share; the same week
    // again brings nothing new. The debug tool then removes the friends' accounts from the backend.
    [Fact]
    public void FriendIsPlayerOfTheWeek()
    {
        Scene.StartServers();
        G_Base.SeedPlayer("fb-14f", "Top Pal", true, 90, 900, int.MaxValue / 2);
        LaunchOnFacebook("fb-14", ("fb-14f", "Top Pal", true));
        try
        {
            RunUntil(() => Shown(PopUpScreen.PUS_PLAYER_OF_THE_WEEK));
            Run(0.2f);
            Assert.True(Shown(PopUpScreen.PUS_PLAYER_OF_THE_WEEK));
            Assert.Equal(PotwPopupState.FRIEND, ((AD_Popup_Potw)Scene.Popups[PopUpScreen.PUS_PLAYER_OF_THE_WEEK]).myState);
            Assert.Equal("fb-14f", NordeRen.UserPrefs.GetString("potwid", ""));
            Tap(Scene.Popups[PopUpScreen.PUS_PLAYER_OF_THE_WEEK].transform.Find("Share"));
            Assert.Equal("sd_potw_friend", Assert.Single(FacebookSettings.shareDialogs)["reference"]);
            PlayerOfTheWeekScreen screen = Scene.News.myPlayerOfTheWeekScreen;
            Send(PMMessageType.PM_SELECT_NEWS_SCREEN, 1);
            Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");
            Assert.True(Scene.News.myPotwNotisObject.activeSelf);
            RunUntil(() => screen.myFriendIsPlayerOfTheWeek);
            Tap(screen.transform.Find("Share"));
            Assert.Equal("sd_potwfriend", FacebookSettings.shareDialogs[1]["reference"]);

            List<PMMessageType> got = Record(PMMessageType.PM_POTW_NOTIFICATION);
            Organizer.CheckForPotw();
            Run(0.5f);
            Assert.Empty(got);
        }
        finally
        {
            string log = Logged(() => { Organizer.TempDeleteFriendsFromDatabase(); RunUntil(() => false, 30); });
            Assert.Contains("DELETE FB USER: DELETED_USER", log);
        }
    }

    // D24: the debug tool uploads each friend as a player with a random score.
    [Fact]
    public void TestFriendsAreAddedToTheBackend()
    {
        LaunchOnFacebook("fb-24", ("fb-24a", "A", true), ("fb-24b", "B", false));

        Organizer.TempAddFriendsToDatabase();
        Run(0.5f);
        string log = Logged(() => { Organizer.TempDeleteFriendsFromDatabase(); RunUntil(() => false, 30); });

        Assert.Equal(2, log.Split("DELETE FB USER: DELETED_USER").Length - 1);
    }

    // D15: a friend's Facebook picture loads from the Graph's picture URL into the material on
    // the picture's mesh (a loading root meanwhile), is kept per id, and opens his profile.
    [Fact]
    public void ProfilePictureLoadsAndOpensTheProfile()
    {
        LaunchOnFacebook("fb-15", ("fb-15f", "Friend", true));
        IngamePicture picture = Scene.Topbar.myPicture;
        string url = Organizer.GetUser("fb-15f").myURL;
        Assert.StartsWith(FacebookSettings.pictureBaseUrl, url);

        picture.LoadPictureTask("fb-15f", url);
        Assert.True(picture.myLoadingRoot.activeSelf);
        RunUntil(() => !picture.GetIsLoading());
        Assert.Equal("ProfilePicture", picture.myMeshRenderer.material.name);
        Assert.False(picture.myLoadingRoot.activeSelf);
        picture.LoadGuestPicture("Avatars/Guest_1");
        Assert.Equal(picture.myGuestProfileMaterial, picture.myMeshRenderer.material);
        picture.LoadPictureTask("fb-15f", url);
        Assert.Equal("ProfilePicture", picture.myMeshRenderer.material.name);

        Tap(picture.myProfileButton);
        Assert.True(Shown(PopUpScreen.PUS_PROFILE));
    }

    // D15: a picture asked for by id alone loads from the Graph's picture URL; a non-friend's by
    // id fails at once, and loads from its URL when asked again.
    [Fact]
    public void PicturesByIdLoadOrFail()
    {
        StartGame();
        FacebookPictureManager pictures = Organizer.myPictureManager;
        FacebookPicture high = pictures.GetPicture("fb-31a");
        FacebookPicture low = pictures.GetLowResPicture("fb-31b");
        RunUntil(() => !high.IsLoading() && !low.IsLoading());
        Assert.True(high.IsDone() && low.IsDone());

        string url = FacebookSettings.pictureBaseUrl + "fb-38";
        FacebookPicture stranger = pictures.GetPicture("fb-38", url);
        Assert.False(stranger.IsLoading());
        pictures.GetPicture("fb-38", url);
        RunUntil(() => stranger.IsDone());
        Assert.True(stranger.IsDone());
    }

    // D24: the debug tool that fetches public profiles ends at its limit when the Graph fails.
    [Fact]
    public void FakeFriendsEndAtTheLimitWhenRequestsFail()
    {
        StartGame();
        WWW.hostRedirects["graph.facebook.com"] = "http://127.0.0.1:1/";
        try
        {
            RootSingleton.instance.myFacebookStateMachine.AddState(new FB_GetFakeFriends { myID = 348 });
            string log = Logged(() => RunUntil(() => false, 60));
            Assert.Contains("GetFriends state done", log);
        }
        finally { WWW.hostRedirects["graph.facebook.com"] = Scene.Pictures.BaseUrl; }
    }

    // D16: opponents' data by player id (each load replaces the last); the player's own id gives
    // his save.
    [Fact]
    public void OpponentsDataById()
    {
        LaunchOnFacebook("fb-16");
        Organizer.LoadUserData(new Dictionary<string, object> { { "PlayerID", "x" } });
        Organizer.LoadUserData(new List<Dictionary<string, object>>
        {
            new Dictionary<string, object> { { "PlayerID", "a" }, { "PlayerCoins", 5 } },
            new Dictionary<string, object> { { "PlayerID", "b" } },
        });

        Assert.Equal(5, Organizer.GetUserData("a")["PlayerCoins"]);
        Assert.NotNull(Organizer.GetUserData("b"));
        Assert.Null(Organizer.GetUserData("x"));
        Assert.Equal("fb-16", Organizer.GetUserData("fb-16")["PlayerID"]);
    }

    // D23: the admin tool fetches the backend's players in batches and deletes them from the
    // analytics service (both fixed hosts pointed at stand-ins on this machine), each batch once;
    // a batch past the last player sends no delete, and once the total is reached no batch follows.
    [Fact]
    public void AnalyticsPeopleAreDeletedInBatches()
    {
        StartGame();
        GameBackend backend = GameBackend.Start();
        AnalyticsApi analytics = AnalyticsApi.Start();
        WWW.hostRedirects["backend.game-backend.example"] = backend.BaseUrl;
        WWW.hostRedirects["api.mixpanel.com"] = analytics.BaseUrl;
        try
        {
            using (HttpClient client = new HttpClient())
                foreach (string id in new[] { "d23-a", "d23-b", "d23-c" })
                    client.PostAsync(backend.BaseUrl + "Syncronize.php", new FormUrlEncodedContent(new Dictionary<string, string> { { "FBID", id } })).Result.EnsureSuccessStatusCode();
            GameObject admin = Scene.Inactive("DeleteAll", null);
            DeleteAllMixpanelPeopleMono tool = admin.AddComponent<DeleteAllMixpanelPeopleMono>();
            tool.nrDeletes = 1;
            tool.totalToDelete = 3;
            string log = Logged(() => { admin.SetActive(true); RunUntil(() => false, 60); });

            Assert.Contains("Success deleting people from Mixpanel: 1", log);
            Assert.Contains("Error gettin people Event froms server: 0", log);
            Assert.Equal(new[] { "d23-a", "d23-b", "d23-c" }, analytics.Deleted.OrderBy(id => id));
        }
        finally
        {
            WWW.hostRedirects.Remove("backend.game-backend.example");
            WWW.hostRedirects.Remove("api.mixpanel.com");
            backend.Stop();
            analytics.Stop();
        }
    }
}
