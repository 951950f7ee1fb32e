// Stand-in for Prime31's Facebook plug-in: login, Graph answers and dialogs from local settings, no network; login and errors call back on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    // What the stand-in answers from, and what it was asked. The example and the tests set these.
    public static class FacebookSettings
    {
        public class Friend
        {
            public string id, name;
            public bool installed;
            public Friend(string id, string name, bool installed) { this.id = id; this.name = name; this.installed = installed; }
        }

        // No user id: login fails through FacebookManager.loginFailedEvent.
        public static string userId;
        public static string userName;
        public static readonly List<Friend> friends = new List<Friend>();
        // Picture URLs are this base plus the user id (the host sets it to its picture stand-in;
        // Reset keeps it).
        public static string pictureBaseUrl = "http://127.0.0.1/facebook/picture/";
        // True after a login succeeded (a test may set it to start logged in); logout clears it.
        public static bool sessionOpen;
        // Set: every Graph request fails (as with the network down).
        public static bool graphFails;

        public static readonly List<string[]> loginRequests = new List<string[]>();
        public static readonly List<string> graphPaths = new List<string>();
        public static readonly List<Dictionary<string, object>> shareDialogs = new List<Dictionary<string, object>>();
        public static readonly List<string> appInvites = new List<string>();

        public static void Reset()
        {
            userId = userName = null;
            friends.Clear();
            sessionOpen = graphFails = false;
            loginRequests.Clear();
            graphPaths.Clear();
            shareDialogs.Clear();
            appInvites.Clear();
            FacebookManager.Forget();
        }
    }

    public class P31Error
    {
        readonly string message;
        internal P31Error(string message) { this.message = message; }
        public override string ToString() { return message; }
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action<P31Error> graphRequestFailedEvent;

        internal static void SessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
        internal static void LoginFailed(P31Error e) { if (loginFailedEvent != null) loginFailedEvent(e); }
        internal static void GraphRequestFailed(P31Error e) { if (graphRequestFailedEvent != null) graphRequestFailedEvent(e); }
        // Drops the listeners (FacebookSettings.Reset: those of an earlier game).
        internal static void Forget() { sessionOpenedEvent = null; loginFailedEvent = null; graphRequestFailedEvent = null; }
    }

    public class Facebook
    {
        static readonly Facebook theInstance = new Facebook();
        public static Facebook instance { get { return theInstance; } }

        public string accessToken
        {
            get { return FacebookSettings.sessionOpen && !string.IsNullOrEmpty(FacebookSettings.userId) ? "local-token-" + FacebookSettings.userId : null; }
        }

        // Calls back (null, result) at once, the Graph JSON as dictionaries and lists, answered from
        // the local settings; (error, null) on the next frame.
        public void graphRequest(string path, Action<string, object> completionHandler)
        {
            FacebookSettings.graphPaths.Add(path);
            object result = FacebookSettings.sessionOpen && !FacebookSettings.graphFails ? P31RestKit.LocalGraph.Answer(path) : null;
            if (result != null)
            {
                if (completionHandler != null) completionHandler(null, result);
                return;
            }
            EngineHost.Post(() =>
            {
                string error = !FacebookSettings.sessionOpen ? "no open session" : FacebookSettings.graphFails ? "network down" : "unknown graph path: " + path;
                if (completionHandler != null) completionHandler(error, null);
                FacebookManager.GraphRequestFailed(new P31Error(error));
            });
        }
    }

    public static class FacebookCombo
    {
        public static void init() { }

        public static bool isSessionValid() { return FacebookSettings.sessionOpen; }

        public static void loginWithReadPermissions(string[] permissions)
        {
            FacebookSettings.loginRequests.Add(permissions);
            EngineHost.Post(() =>
            {
                if (string.IsNullOrEmpty(FacebookSettings.userId))
                {
                    FacebookManager.LoginFailed(new P31Error("login failed: no Facebook user is configured"));
                    return;
                }
                FacebookSettings.sessionOpen = true;
                FacebookManager.SessionOpened();
            });
        }

        public static void logout() { FacebookSettings.sessionOpen = false; }

        public static void showAppInviteDialog(string appLinkUrl, string previewImageUrl) { FacebookSettings.appInvites.Add(appLinkUrl); }

        public static void showFacebookShareDialog(Dictionary<string, object> parameters) { FacebookSettings.shareDialogs.Add(parameters); }
    }
}
