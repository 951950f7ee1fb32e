using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SerializableData;
using UnityEngine;
using Xunit;

// Area C: the message bus, the start, the global state and the server-tuned settings.
public class C_CoreTests : GameTest
{
    // C1: every subscriber gets the message once, in order, also when one removes itself.
    [Fact]
    public void BusDeliversInOrderWhileASubscriberRemovesItself()
    {
        var calls = new List<string>();
        Postmaster bus = Postmaster.GetInstance();
        System.Action<EventMessage> first = null;
        first = m => { calls.Add("first"); bus.RemoveSubscriber(first, PMMessageType.PM_RESET); };
        bus.AddSubsriber(first, PMMessageType.PM_RESET);
        bus.AddSubsriber(m => calls.Add("second:" + m.UserData), PMMessageType.PM_RESET);
        System.Action<EventMessage> third = m => calls.Add("third");
        bus.AddSubsriber(third, PMMessageType.PM_RESET);
        bus.AddSubsriber(third, PMMessageType.PM_RESET);

        bus.SendMessage(PMMessageType.PM_RESET, 7);
        bus.SendMessage(PMMessageType.PM_RESET, 8);

        Assert.Equal(new[] { "first", "second:7", "third", "second:8", "third" }, calls);
    }

    // C1: on-load messages wait for SendLoadMessages, arrive once and in order.
    [Fact]
    public void OnLoadMessagesArriveOnlyWhenLoaded()
    {
        var got = new List<object>();
        Postmaster.GetInstance().AddSubsriber(m => got.Add(m.UserData), PMMessageType.PM_SET_CLOCK);
        new EventMessage { PMMessageType = PMMessageType.PM_SET_CLOCK, UserData = 1 }.SendOnLoad();
        new EventMessage { PMMessageType = PMMessageType.PM_SET_CLOCK, UserData = 2 }.SendOnLoad();
        Assert.Empty(got);

        Postmaster.GetInstance().SendLoadMessages();
        Postmaster.GetInstance().SendLoadMessages();

        Assert.Equal(new object[] { 1, 2 }, got);
    }

    // C19, C7, C16: the start fills the global state, registers the flows and seeds the
    // server-tuned defaults without overwriting values the server sent before.
    [Fact]
    public void StartSetsUpTheGame()
    {
        NordeRen.ServerPrefs.SetFloat("TIMEOUT_TRY_1", 3f);
        NordeRen.ServerPrefs.Save();
        NordeRen.ServerPrefs.DeleteAll();

        StartGame();

        RootSingleton root = RootSingleton.instance;
        Assert.Equal(Scene.Backend.BaseUrl, InitHandler.backendAdress);
        Assert.True(root.StartedFromStartupScene);
        Assert.NotNull(root.CurrentPlayer);
        Assert.NotNull(root.CurrentMatchInfo);
        Assert.Same(Scene.PopupManager, root.myPopupManager);
        Assert.Same(Scene.Flows[GUI_FlowFsm.FSM_TOPBAR], root.GetPlayMakerFsm(GUI_FlowFsm.FSM_TOPBAR));
        Assert.Equal(3f, NordeRen.ServerPrefs.GetFloat("TIMEOUT_TRY_1"));
        Assert.Equal(15f, NordeRen.ServerPrefs.GetFloat("TIMEOUT_TRY_2"));
        Assert.Equal("Court_Gym", root.GetCourtFromSceneName("Court_Gym").mySceneName);
        Assert.Null(root.GetCourtFromSceneName("Nowhere"));
    }

    // C8: play time accumulates in the save, in seconds or minutes.
    [Fact]
    public void PlayTimeAccumulates()
    {
        StartGame();
        EngineHost.Run(30, 4f);
        int seconds = RootSingleton.instance.GetTotalGamePlayTime(true);
        EngineHost.Run(15, 4f);

        Assert.InRange(seconds, 119, 121);
        Assert.Equal(3, RootSingleton.instance.GetTotalGamePlayTime());
        Assert.Equal(180, NordeRen.UserPrefs.GetInt("Total_GamePlay_Time"));
    }

    // C16, C17: server prefs round-trip through PlayerPrefs as JSON, and text that is no JSON
    // object leaves them as they are; other JSON kinds give null.
    [Fact]
    public void ServerPrefsRoundTripThroughJson()
    {
        NordeRen.ServerPrefs.SetInt("A", 4);
        NordeRen.ServerPrefs.SetString("B", "text");
        NordeRen.ServerPrefs.SetBool("C", true);
        NordeRen.ServerPrefs.Save();
        NordeRen.ServerPrefs.DeleteAll();

        NordeRen.ServerPrefs.Load();

        Assert.Equal(4, NordeRen.ServerPrefs.GetInt("A"));
        Assert.Equal("text", NordeRen.ServerPrefs.GetString("B"));
        Assert.True(NordeRen.ServerPrefs.GetBool("C"));
        Assert.Equal(9, NordeRen.ServerPrefs.GetInt("Missing", 9));
        PlayerPrefs.SetString("ServerPrefs", "{not json");
        NordeRen.ServerPrefs.Load();
        Assert.Equal(4, NordeRen.ServerPrefs.GetInt("A"));
        Assert.Null("[1,2]".dictionaryFromJson());
        Assert.Equal(2.0, "[1,2]".listFromJson()[1]);
        Assert.Equal("{\"k\":\"v\"}", new Dictionary<string, object> { { "k", "v" } }.toJson());
    }

    // C18: a timed-out task is retried with the next timeout, the third timeout fails.
    [Fact]
    public void TimeoutRetriesThenFails()
    {
        StartGame();
        int starts = 0, fails = 0;
        var timeout = new TimeoutCoroutine();
        timeout.OnCurrentFunction = () => { starts++; return Forever(); };
        timeout.onTimeoutFail = () => fails++;
        timeout.Start();

        for (int i = 0; i < 60 && fails == 0; i++)
        {
            EngineHost.Step(1f);
            timeout.Update();
        }

        Assert.Equal(3, starts);
        Assert.Equal(1, fails);
    }

    // C18: a finished task reports its end.
    [Fact]
    public void TimeoutReportsTheTaskEnd()
    {
        StartGame();
        bool? manual = null;
        var timeout = new TimeoutCoroutine { OnCurrentFunction = Short, onTaskFinished = m => manual = m };
        timeout.Start();
        EngineHost.Run(5);
        Assert.False(manual);
    }

    static IEnumerator Forever() { while (true) yield return null; }
    static IEnumerator Short() { yield return null; }
}
