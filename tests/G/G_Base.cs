using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Prime31;
using UnityEngine;
using Xunit;

// Base of area G's tests: the first scene started, the stand-ins' records cleared, and helpers for
// the bus, the flows and the popups.
public abstract class G_Base : GameTest
{
    protected G_Base()
    {
        Countly.Instance.PostedEvents.Clear();
        EtceteraAndroid.scheduledNotifications.Clear();
        GoogleCloudMessaging.registrations.Clear();
    }

    public override void Dispose()
    {
        GoogleCloudMessaging.failure = null;
        base.Dispose();
    }

    // Starts the game; the next frame wakes the screens (their first enable).
    protected static void Start()
    {
        StartGame();
        EngineHost.Step();
    }

    protected static string NewId(string tag) { return tag + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

    // The active rows under a list's grid.
    protected static List<T> Rows<T>(Transform grid) where T : Component
    {
        List<T> rows = new List<T>();
        foreach (Transform child in grid)
            if (child.gameObject.activeSelf) rows.Add(child.GetComponent<T>());
        return rows;
    }

    // Removes a seeded player from the backend (shared by every test of the run).
    protected static void Forget(string id)
    {
        using (HttpClient client = new HttpClient())
            client.PostAsync(Scene.Backend.BaseUrl + "TempDeleteUser.php", new FormUrlEncodedContent(new Dictionary<string, string> { { "FBID", id } })).Result.EnsureSuccessStatusCode();
    }

    // Points the game at a backend route that does not exist (every request fails), or back.
    protected static void BackendDown(bool down)
    {
        InitHandler.backendAdress = Scene.Backend.BaseUrl + (down ? "down/" : "");
    }

    // Another player's save as his client uploads it (Syncronize.php), for matchmaking, the
    // leaderboards and challenges; returns his DatabaseID.
    public static string SeedPlayer(string id, string name, bool facebook, int average, int highscore, int winnings)
    {
        Dictionary<string, object> save = new Dictionary<string, object>
        {
            { "PlayerID", id }, { "PlayerName", name }, { "PlayerIsFacebook", facebook ? 1 : 0 }, { "PlayerRank", 3 },
            { "PlayerRankNameIndex", 1 }, { "PlayerAverage", average }, { "PlayerHighscore", highscore },
            { "PlayerCoins", 1000 }, { "NrOfTournamentsWon", 0 }, { "LatestWinnings", 0 }, { "TotalWinnings", winnings },
        };
        Dictionary<string, object> data = new Dictionary<string, object> { { "DEVICEID", "device-" + id }, { "USERLEVEL", 3 } };
        string reply = Post("Syncronize.php?dummy=9", new Dictionary<string, string> { { "FBID", id }, { "JSON", save.toJson() }, { "userData", data.toJson() } });
        return reply.Split(new[] { "<DatabaseID>" }, StringSplitOptions.None)[1];
    }

    // A challenge as the players' clients upload it (SendChallengeData.php): sent, or finished
    // with a winner ("gup:" + id when given up) and collected or not.
    protected static void SeedChallenge(string sender, string receiver, int bet, string winner = null, string id = "")
    {
        Dictionary<string, object> row = new Dictionary<string, object>
        {
            { "id", id }, { "senderID", sender }, { "reciverID", receiver }, { "winner", winner ?? "" }, { "CompletedState", "0" },
            { "senderData", new Dictionary<string, object> { { "Score", 120 }, { "BetAmount", bet }, { "Court", "Court_Street" } } },
            { "reciverData", new Dictionary<string, object> { { "Score", 90 }, { "BetAmount", bet }, { "Court", "Court_Street" } } },
        };
        string rows = new List<object> { row }.toJson();
        Post("Challenge/SendChallengeData.php", new Dictionary<string, string>
        {
            { "ChallengeData", winner == null ? rows : "[]" }, { "RecivedData", winner == null ? "[]" : rows },
        });
    }

    static string Post(string route, Dictionary<string, string> fields)
    {
        using (HttpClient client = new HttpClient())
        using (HttpResponseMessage reply = client.PostAsync(Scene.Backend.BaseUrl + route, new FormUrlEncodedContent(fields)).Result)
        {
            return reply.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }
    }

    // The player as a Facebook user with these friends (id, name, installed), as the login's
    // friends request leaves them (FacebookOrganizer.SetFriends with the Graph answer).
    protected static void FacebookPlayer(string id, string name, params (string id, string name, bool installed)[] friends)
    {
        User user = RootSingleton.instance.CurrentPlayer.myUser;
        user.myUserID = id;
        user.UserName = name;
        user.myIsFacebookID = true;
        List<object> data = new List<object>();
        foreach (var friend in friends)
        {
            Dictionary<string, object> picture = new Dictionary<string, object> { { "url", Scene.Backend.BaseUrl + "picture/" + friend.id }, { "is_silhouette", "false" } };
            Dictionary<string, object> row = new Dictionary<string, object> { { "id", friend.id }, { "name", friend.name }, { "picture", new Dictionary<string, object> { { "data", picture } } } };
            if (friend.installed) row["installed"] = true;
            data.Add(row);
        }
        FacebookOrganizer.GetInstance().SetFriends(new Dictionary<string, object> { { "data", data } });
    }
}
