using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using SeldeVik;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Area B: the messaging SDK against the stand-in SDK backend. Frames take real time here, as on a
// device: the SDK's requests give up after a count of frames.
public abstract class B_Base : GameTest
{
    protected static BratazoEngine Sdk { get { return BratazoEngine.instance; } }
    protected static UserStatus Me { get { return Sdk.userManager.getUserStatus(); } }
    protected readonly B_Recorder Seen = new B_Recorder();

    readonly int eventsBefore;

    protected B_Base() { Scene.StartServers(); eventsBefore = Scene.SdkServer.Events.Count; }

    public override void Dispose()
    {
        Scene.SdkServer.RulesScript = Scene.BratazoRules;
        Scene.SdkServer.BratazoMode = "visible";
        Scene.SdkServer.EventReplies = null;
        base.Dispose();
    }

    protected static void Frames(int n) { EngineHost.RunUntil(() => { Thread.Sleep(1); return false; }, n); }

    // Starts the game (the backend serving the given rules) and waits until the SDK is ready.
    protected void Ready(string extraRules = null)
    {
        if (extraRules != null) Scene.SdkServer.RulesScript = Scene.BratazoRules + extraRules;
        StartGame();
        Sdk.setTestDelegate(Seen);
        Until(() => Sdk.ready);
    }

    // Quits the app; the next StartGame starts it again on the same device (saved data stays).
    protected static void Quit()
    {
        EngineHost.Reset();
        typeof(GameTest).GetMethod("ResetStatics", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { typeof(InitHandler).Assembly });
    }

    protected static void Event(string kind, params (string, object)[] fields)
    {
        Dictionary<string, object> evt = new Dictionary<string, object> { { "kind", kind } };
        foreach (var f in fields) evt[f.Item1] = f.Item2;
        BratazoHelper.SendBratazoEvent(evt);
    }

    // The events of this test that reached the backend.
    protected List<JsonObject> Posted(string kind)
    {
        return Scene.SdkServer.Events.Skip(eventsBefore).Where(e => (string)e["kind"] == kind).ToList();
    }

    // The player taps the SDK button of the top bar, which the game's flow has just shown.
    protected static void ClickSdkButton()
    {
        Scene.BratazoTopBar.SetActive(false);
        Scene.BratazoTopBar.SetActive(true);
        Scene.BratazoButton.SendMessage("OnClick");
    }

    protected static string Popup { get { return Scene.BratazoPopups.getCurrentPopup() == null ? null : PopupTexts(); } }
    protected static void Click(string labelOrName) { PopupButton(labelOrName).onClick.Invoke(); }

    static string PopupTexts()
    {
        return string.Join(" | ", Array.ConvertAll(Scene.BratazoPopups.modalBackground.GetComponentsInChildren<Text>(), t => t.text));
    }

    // A button of the current popup: an action button by its label, or the close button by name.
    static Button PopupButton(string labelOrName)
    {
        foreach (Button b in Scene.BratazoPopups.modalBackground.GetComponentsInChildren<Button>())
        {
            Text label = b.GetComponentInChildren<Text>();
            if (b.name == labelOrName || (label != null && label.text == labelOrName)) return b;
        }
        return null;
    }

    protected static string LocalPage()
    {
        using (HttpClient http = new HttpClient())
            return http.GetStringAsync("http://127.0.0.1:" + Sdk.localServer.port + "/").Result;
    }

    // A call to the SDK's local server, as a web page or the test referee makes it.
    protected static JsonObject CallLocal(string body)
    {
        using (HttpClient http = new HttpClient())
            return (JsonObject)JsonNode.Parse(http.PostAsync("http://127.0.0.1:" + Sdk.localServer.port + "/", new StringContent(body, Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result);
    }

    // A request to a local server ("http://127.0.0.1:<port>"), from a page of the origin given (none: no page).
    protected static HttpResponseMessage Send(HttpClient http, HttpMethod method, string server, string origin, string body)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, server + "/");
        if (origin != null) request.Headers.Add("Origin", origin);
        if (body != null) request.Content = new StringContent(body);
        return http.SendAsync(request).Result;
    }
}

// The SDK's test delegate: records what the SDK tells it.
public class B_Recorder : SeldeVikDelegate
{
    public readonly List<string> Calls = new List<string>();
    public readonly List<BratazoEvent> Events = new List<BratazoEvent>();
    public List<string> Kinds { get { return Events.Select(e => e.kind).ToList(); } }
    public void BratazoReady() { Calls.Add("ready"); }
    public Dictionary<string, object> GetUserSettings() { return null; }
    public void BratazoPopupOpened() { Calls.Add("opened"); }
    public void BratazoPopupClosed() { Calls.Add("closed"); }
    public void EventReceived(BratazoEvent ke) { Events.Add(ke); }
    public bool MessageReceived(BratazoEvent ke) { Calls.Add("message " + ke.msg.title); return false; }
}
