/*
 * Runs a client-side rule engine and the popups it produces. At startup, Update steps a bootstrap
 * state machine through several stages: it creates the database, user manager, server and data
 * manager, starts a local server and a JavaScript runner, fetches and loads the rules, and then
 * reports readiness to the delegates. App events enter through sendEvent and wait in eventQueue
 * until Update passes them to handleEvent. handleEvent notifies the delegates, tries the built-in
 * handlers, and otherwise hands the event to JavaScript, whose replies come back through
 * handleCallbackFromJs; events no rule matches go to the server, and the server's reply events
 * re-enter handleEvent marked with origin "server". Events carrying a message pass through
 * pushResultEvent, and the popup methods share a message stack, an expected request id and a
 * priority threshold to decide what is shown and when.
 */
using BratazoDataProvider;
using SeldeVik;
using SeldeVik.MiniJSON;
using Engine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

namespace SeldeVik
{
    /// <summary>
    /// Passed as the UserManagerDelegate to userManager.init during bootstrap. The constructor
    /// itself writes the static __instance, so any later construction replaces the object that
    /// instance returns.
    /// </summary>
    public class BratazoEngine : EngineComponent, UserManagerDelegate
    {
        /// <summary>
        /// Stamped into outgoing events as "game" and compared with gameId in kpEarned events and
        /// experiment groups; nothing in this class assigns it, so it must be set from outside
        /// before events flow.
        /// </summary>
        public string BratazoAppId;
        public string BratazoServer;
        /// <summary>
        /// Set by Start and handed to both LocalServer.start and JsRunner.start during bootstrap.
        /// </summary>
        public MonoBehaviour embeddingScript; // Script object that we might need to use for calling a coroutine, do startup and shutdown
        /// <summary>
        /// These components stay null until the bootstrap's Initial, LocalServer and JsRunner
        /// states create them, so handlers that dereference them need bootstrap to have reached
        /// those states.
        /// </summary>
        public UserManager userManager;
        public Database database;
        public LocalServer localServer;
        public JsRunner jsRunner;
        public Server server;
        public DataManager dm;
        /// <summary>
        /// Restored from the stored experiment group in bootstrap and replaced by databaseUpdated;
        /// maybeNotifyPendingEvents shows a pending message only when this equals "visible".
        /// </summary>
        public string bratazoMode = "";

        /// <summary>
        /// Re-read from BratazoPopupManager.instance at each showMessage, so it tracks whatever
        /// popup manager is current at display time.
        /// </summary>
        private BratazoPopupManager popupManager;

        public bool isShowingPopup = false; // Set to true if a popup is being shown _or_ if a msg window has not been shown yet, eg. because the user has not answered an invitation.
        /// <summary>
        /// In the code, inDialogueSequence is set by popupOpened and cleared only when closePopup
        /// finds no eligible pending event, no expected response and an empty stack; its
        /// false-to-true change is what fires BratazoPopupOpened and enterPopupSequence.
        /// </summary>
        public bool inDialogueSequence = false; // Set to true if a msg window has not been shown yet, eg. because the user has not answered an invitation.
        /// <summary>
        /// Only written by Mute and Unmute within this class.
        /// </summary>
        public bool isMuted = false;

        /// <summary>
        /// Drained first-in first-out by Update, and only once webViewReady is true, so events sent
        /// during bootstrap wait until the rules are loaded.
        /// </summary>
        List<BratazoEvent> eventQueue; // Events that have been requested from the application

        /// <summary>
        /// A pending message is eligible when its msg.priority is at least this value. With the
        /// default MIN_PRIORITY of 0, any non-negative priority passes; after
        /// setAllowedPriority(100), only priority 100 or more passes.
        /// </summary>
        private int allowedPriority = MIN_PRIORITY; // Changed by setAllowedPriority
        /// <summary>
        /// showMessage pushes each displayed event; closePopup pops the top one unless
        /// dontDestroyPopup is set, then pops again to redisplay an older popup lying underneath.
        /// </summary>
        private Stack<BratazoEvent> messageStack = new Stack<BratazoEvent>(); // To support stacked messages. Not popped during wait for events. 
        private List<Dictionary<string, object>> unsentEvents = new List<Dictionary<string, object>>(); // To support unreliable connectivity

        /// <summary>
        /// Set in the LoadRules bootstrap state; until then Update leaves eventQueue untouched.
        /// </summary>
        bool webViewReady = false; // Callbacks from Web view seem to arrive before Init is complete

        /// <summary>
        /// Set by notifyReady. setDelegate, setTestDelegate and setDatabase check it so that calls
        /// made after startup act at once.
        /// </summary>
        public bool ready = false;
        public bool LandscapeLeft = false;
        public bool LandscapeRight = false;
        public bool Portrait = false;
        public bool PortraitUpsideDown = false;

        /// <summary>
        /// Set by handleSetStylesheet for stylesheets without version "2" and applied to the popup
        /// manager on every showMessage.
        /// </summary>
        Dictionary<string, object> stylesheet; // Use this for the next message
        /// <summary>
        /// Only sdkDelegate's MessageReceived result can stop the popup manager from showing a
        /// message; testDelegate receives the same callbacks, but its return value is ignored.
        /// </summary>
        SeldeVikDelegate sdkDelegate; // The 'real' delegate
        SeldeVikDelegate testDelegate; // Can be used during testing
        // Methods can be registered by 'hook' events in messages
        private Dictionary<string, Action<Dictionary<string, object>>> functions;
        // Events that arrived before expected replies and could therefore not be delivered. 
        List<BratazoEvent> pendingEvents;
        /// <summary>
        /// A handler that returns true ends handleEvent; one that returns false lets the event go
        /// on to the info, ruleNotFound or JavaScript branches.
        /// </summary>
        private Dictionary<string, Func<BratazoEvent, bool>> builtInHandlers; // Event handlers defined in this file
        /// <summary>
        /// Holds one subscriber per event kind. pushResultEvent invokes it for every result event
        /// of that kind, with or without a message.
        /// </summary>
        private Dictionary<string, Action<BratazoEvent>> eventSubscribers; // Event subscription from client side
        /// <summary>
        /// Read once from native code in init and added as "preferredLanguage" to every event that
        /// sendEventToServer posts.
        /// </summary>
        private string preferredLanguage = null;

        private static BratazoEngine __instance = null;
        /// <summary>
        /// Guards only the lazy creation inside instance; the other members do no locking of their
        /// own apart from executeOnMainThreadQueue.
        /// </summary>
        private static object _lock = new object(); // For multi-threaded access

        /// <summary>
        /// These are static and not readonly. MAX_PRIORITY is used as the default priority in the
        /// pending-event scans, and MIN_PRIORITY is the initial allowedPriority.
        /// </summary>
        public static int MAX_PRIORITY = 100;
        public static int MIN_PRIORITY = 0;

        /// <summary>
        /// Records the managed id of the thread that ran init, which is the thread that constructed
        /// this object.
        /// </summary>
        public int mainThreadId;

        /// <summary>
        /// Overwritten by every sendEvent call, including calls that pass no callback.
        /// </summary>
        private Func<BratazoMessage, bool> messageCallback;
        private int nextRequestId = 0;

        /// <summary>
        /// Static, so it outlives any single instance: once a bootstrap has called
        /// userManager.init, later Initial states skip init for the new UserManager they create.
        /// </summary>
        static bool userManagerInitialised = false;

        /// <summary>
        /// Set by expectResponse after a popup button sends an event. While it is set, only a
        /// result carrying this request id is shown, and other message events wait in
        /// pendingEvents.
        /// </summary>
        string expectedResponse = null; // Show the next message that arrives
        /// <summary>
        /// Set by showMessage and cleared by closePopup, so it is non-null only while a popup is on
        /// screen or being handled by a delegate.
        /// </summary>
        public BratazoEvent currentPopupEvent = null;

        /// <summary>
        /// Static, so rules fetched by one bootstrap are reused by any later bootstrap, which then
        /// skips the schedule request.
        /// </summary>
        static string rulesText = null;
        /// <summary>
        /// Any thread may fill this through executeOnMainThread; Update empties it on the thread
        /// that drives the engine, using the queue itself as the lock.
        /// </summary>
        public static readonly Queue<Action> executeOnMainThreadQueue = new Queue<Action>();

        /// <summary>
        /// databaseCode holds scripts from setDatabase, and databaseLoaded records that
        /// loadDatabase has run them, so the LoadRules state does not run them a second time.
        /// </summary>
        bool databaseLoaded = false;
        List<string> databaseCode = null;

        // Bootstrap
        string bootstrapNextState = null;
        /// <summary>
        /// Number of Update calls to skip before the next bootstrap step: 900 after a failed rule
        /// fetch and 30 while polling for completion, roughly 15 seconds and half a second at 60
        /// frames per second.
        /// </summary>
        int bootstrapWait = 0;
        
        // Periodically re-send stored events that could not be sent due to connectivity problems
        int frameCount = 0;

        /// <summary>
        /// Used only to mask values in log output, by redactSecrets and by performPopupAction; the
        /// event dictionaries themselves still carry the real values.
        /// </summary>
        private static readonly string[] secretKeys = { "password", "password1", "password2" };

        // Test for objective C code coming here
        public static void DebugFromNative(String s)
        {
            Logger.debug("*** FROM NATIVE: " + s);
        }

        /// <summary>
        /// Writes __instance before init runs, so any code reaching instance during init gets this
        /// object rather than constructing a second one.
        /// </summary>
        public BratazoEngine() : base("BratazoEngine")
        {
            Debug.Log("SeldeVik constructor");
            __instance = this;
            init();
            Debug.Log("SeldeVik constructor - __instance = " + __instance);
        }

        /// <summary>
        /// Draws the static errorMessage as a label covering the whole screen on each GUI pass.
        /// </summary>
        void OnGUI()
        {
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), errorMessage);
        }

        public static String errorMessage = "";

        /// <summary>
        /// Lazily creates the engine. The null check sits inside the lock, so two threads calling
        /// this at the same time cannot both construct an instance; the value is returned after the
        /// lock is released.
        /// </summary>
        public static BratazoEngine instance
        {
            get
            {
                lock (_lock)
                {
                    if (__instance == null)
                    {
                        Debug.Log("SeldeVik.instance creating");
                        __instance = new BratazoEngine();
                        Debug.Log("SeldeVik.get: Created instance ");
                    }
                }
                return __instance;
            }
        }

        // Called by constructor
        public void init()
        {
            Debug.Log("SeldeVik.init(). Version " + BratazoVersion.version);

            mainThreadId = Thread.CurrentThread.ManagedThreadId;

            builtInHandlers = new Dictionary<string, Func<BratazoEvent, bool>>();
            builtInHandlers.Add("kpEarned", this.handleKpEarned);
            builtInHandlers.Add("supportOrg", this.handleSupportOrg);
            builtInHandlers.Add("login", this.handleLogin);
            builtInHandlers.Add("logout", this.handleLogout);
            builtInHandlers.Add("addAccount", this.handleAddAccount);
            builtInHandlers.Add("register", this.handleRegister);
            builtInHandlers.Add("setStylesheet", this.handleSetStylesheet);
            builtInHandlers.Add("setVar", this.handleSetVar);
            builtInHandlers.Add("log", this.handleLog);
            builtInHandlers.Add("jsException", this.handleJsException);
            builtInHandlers.Add("openUrl", this.openUrl);
            
            popupManager = BratazoPopupManager.instance;
            eventQueue = new List<BratazoEvent>();
            pendingEvents = new List<BratazoEvent>();
            functions = new Dictionary<string, Action<Dictionary<string, object>>>();
            eventSubscribers = new Dictionary<string, Action<BratazoEvent>>();

            preferredLanguage = BratazoNative.getPreferredLanguage();
            Debug.Log("BratazoEngine.init(): preferredLanguage = " + preferredLanguage);
        }

        // Not synchronized, because this is expected to be called on the JS thread
        public void Mute()
        {
            isMuted = true;
        }

        // Not synchronized, because this is expected to be called on the JS thread
        public void Unmute()
        {
            isMuted = false;
        }

        /// <summary>
        /// Returns null when no delegate is set or when the delegate throws; the exception is
        /// logged and not rethrown.
        /// </summary>
        public Dictionary<string, object> getUserSettings()
        {
            Debug.Log("BratazoEngine.getUserSettings. Delegate = " + sdkDelegate);
            Dictionary<string, object> res = null;
            if (sdkDelegate != null) {
                try {
                    res = sdkDelegate.GetUserSettings();
                } catch (Exception e) {
                    Logger.debug("BratazoEngine.getUserSettings: Delegate threw " + e);
                }
            }
            return res;
        }

        /// <summary>
        /// Scans the current user's experiment groups for one whose gameId equals BratazoAppId and
        /// whose expName is "bratazoMode", and takes its egName. If several match, the last one
        /// wins; an egName of "visible" lets pending popups be shown. With no current user,
        /// bratazoMode is left unchanged.
        /// </summary>
        public void databaseUpdated()
        {
            Debug.Log("BratazoEngine.databaseUpdated");
            Dictionary<string, object> user = instance.database.userEng.getCurrentUser();
            if (user != null)
            {
                List<Dictionary<string, object>> expGroups = instance.database.userEng.getUserExpGroups((string)user["userId"]);
                foreach (Dictionary<string, object> expGroup in expGroups)
                {
                    if (expGroup["gameId"].Equals(instance.BratazoAppId))
                    {
                        if (expGroup["expName"].Equals("bratazoMode"))
                        {
                            bratazoMode = (string)expGroup["egName"];
                            Debug.Log("BratazoEngine.databaseUpdated. bratazoMode=" + bratazoMode);
                        }
                    }
                }
            }
            else {
                Debug.Log("BratazoEngine.databaseUpdated: No current user");
            }
        }

        /// <summary>
        /// Sets ready before calling the delegates, so a delegate registered later through
        /// setDelegate still gets BratazoReady straight away.
        /// </summary>
        public void notifyReady()
        {
            ready = true;
            if (sdkDelegate != null)
            {
                sdkDelegate.BratazoReady();
            }
            if (testDelegate != null)
            {
                testDelegate.BratazoReady();
            }
        }

        /// <summary>
        /// d must be non-null when ready is already true, because BratazoReady is then called on it
        /// directly; before ready, the call is deferred to notifyReady.
        /// </summary>
        public void setDelegate(SeldeVikDelegate d)
        {
            sdkDelegate = d;
            if (ready)
            {
                sdkDelegate.BratazoReady();
            }
        }

        public void setTestDelegate(SeldeVikDelegate d)
        {
            testDelegate = d;
            if (ready)
            {
                testDelegate.BratazoReady();
            }
        }

        /// <summary>
        /// A null fun removes the subscriber for eventKind; a non-null fun replaces any existing
        /// one, since only one subscriber per kind is kept.
        /// </summary>
        public void setSubscriber(String eventKind, Action<BratazoEvent> fun)
        {
            if (fun == null)
            {
                eventSubscribers.Remove(eventKind);
            }
            else
            {
                eventSubscribers[eventKind] = fun;
            }
        }

        public void removeAllSubscribers()
        {
            eventSubscribers.Clear();
        }

        /// <summary>
        /// performPopupAction looks functions up by name for the "function" popup action;
        /// registering the same name again overwrites the earlier function.
        /// </summary>
        public void registerFunction(String name, Action<Dictionary<string, object>> fun)
        {
            functions[name] = fun;
        }

        public void deregisterFunction(String name)
        {
            functions.Remove(name);
        }

        // Replaces password values so that event data can be logged
        private static object redactSecrets(object o)
        {
            Dictionary<string, object> d = o as Dictionary<string, object>;
            if (d != null)
            {
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> kv in d)
                {
                    copy[kv.Key] = Array.IndexOf(secretKeys, kv.Key) >= 0 ? (object)"***" : redactSecrets(kv.Value);
                }
                return copy;
            }
            List<object> l = o as List<object>;
            if (l != null)
            {
                return l.Select(x => redactSecrets(x)).ToList();
            }
            return o;
        }

        /// <summary>
        /// Only normalises and queues the event; Update later passes it to handleEvent once
        /// webViewReady is true. The request id is chosen in this order: a non-null
        /// dict["requestId"] first, then an existing ke.requestId, then a new GUID. The returned id
        /// lets callers such as performPopupAction wait for the matching reply.
        /// </summary>
        public String sendEvent(BratazoEvent ke, Func<BratazoMessage, bool> cb = null)
        {
            if (ke.dict == null) {
                ke.dict = new Dictionary<string, object>();
            }

            // Allow other threads to set requestId, if they know how
            if (ke.dict.ContainsKey("requestId") && ke.dict["requestId"] != null)
            {
                ke.requestId = (string)ke.dict["requestId"];
            }

            if (ke.requestId == null) {
                // Format "N" gives 32 hex digits without hyphens, and the id is written into the
                // dict too, so it survives JSON round trips through JavaScript and the server.
                ke.requestId = Guid.NewGuid().ToString("N");
                ke.dict["requestId"] = ke.requestId;
            }

            Logger.debug("SeldeVik.sendEvent: Sending " + ke.kind + " ID=" + ke.requestId + 
                " " + Json.Serialize(redactSecrets(ke.dict)) + " mode=" + bratazoMode, Logger.Priority.INFO);
            messageCallback = cb;

            // Timestamps are whole seconds from unixTimestampNow. sendEventToServer later
            // subtracts timeCreated to compute processingTime for the reply events.
            ke.dict["timeCreated"] = unixTimestampNow();
            ke.dict["timeUtcOffset"] = Device.getTzDict()["offset"];

            // ke.kind wins over dict["kind"]. If both are null, the event is still queued, but
            // handleEvent drops it for having no kind.
            if (ke.kind != null)
            {
                ke.dict["kind"] = ke.kind;
            }
            else if (ke.dict.ContainsKey("kind") && ke.dict["kind"] != null)
            {
                ke.kind = (string)ke.dict["kind"];
            }

            // game and user are filled only when the caller did not provide them, and user only
            // when the user manager exists and reports a status.
            if (!ke.dict.ContainsKey("game"))
            {
                ke.dict["game"] = instance.BratazoAppId;
            }

            if (!ke.dict.ContainsKey("user") && instance.userManager != null)
            {
                UserStatus stat = instance.userManager.getUserStatus();
                if (stat != null)
                {
                    ke.dict["user"] = stat.userId;
                }
            }

            eventQueue.Add(ke);

            return ke.requestId;
        }

        /// <summary>
        /// The "kp" cast requires a boxed long, which is what the JSON parser yields for integers;
        /// any other numeric type makes the cast throw. Returning false lets the event continue on
        /// to the JavaScript rules after the points are added.
        /// </summary>
        private bool handleKpEarned(BratazoEvent ke)
        {
            Logger.debug("SeldeVik.handleEvent: kpEarned " + ke.dict["kp"]);
            int kp = (int)(long)ke.dict["kp"];
            instance.userManager.addKp(kp);
            // Points also count toward the in-game total when the event names no gameId or names
            // this app's id; an event for another game adds only to the overall total.
            if (!ke.dict.ContainsKey("gameId") || (ke.dict.ContainsKey("gameId") && object.Equals(ke.dict["gameId"], BratazoAppId)))
            {
                instance.userManager.addKpInGame(kp);
            }
            return false;
        }


        /// <summary>
        /// Refreshes the user's support data and returns false, so the event also reaches the
        /// rules.
        /// </summary>
        private bool handleSupportOrg(BratazoEvent ke)
        {
            Logger.debug("SeldeVik.handleEvent: supportOrg ");
            instance.userManager.updateUserSupport(null);
            return false;
        }

        /// <summary>
        /// Passes the event's requestId through so that the resulting events can be matched to a
        /// popup that is waiting for a reply.
        /// </summary>
        private bool handleLogin(BratazoEvent ke)
        {
            string email = (string)ke.dict["email"];
            string password = (string)ke.dict["password"];
            instance.userManager.loginUserWithEmailAndPassword(email, password, ke.requestId, null);
            return true;
        }

        private bool handleLogout(BratazoEvent ke)
        {
            instance.userManager.logout(ke.requestId);
            return true;
        }

        private bool handleAddAccount(BratazoEvent ke)
        {
            string email = (string)ke.dict["email"];
            string password = (string)ke.dict["password"];
            instance.userManager.addEmailAndPassword(email, password, true, ke.requestId, null);
            return true;
        }

        
        /// <summary>
        /// When the passwords differ, nothing reaches the user manager. Instead a
        /// registrationMismatchingPasswords event goes through sendEvent, carrying the name, the
        /// email and the original requestId but neither password, so a popup waiting on that id can
        /// match it.
        /// </summary>
        private bool handleRegister(BratazoEvent ke)
        {
            string userName = (string)ke.dict["userName"];
            string email = (string)ke.dict["email"];
            string password1 = (string)ke.dict["password1"];
            string password2 = (string)ke.dict["password2"];
            if (password1 != password2)
            {
                BratazoEvent evt = new BratazoEvent();
                evt.dict = new Dictionary<string, object>();
                evt.dict["kind"] = "registrationMismatchingPasswords";
                evt.dict["userName"] = userName;
                evt.dict["email"] = email;
                evt.requestId = ke.requestId;
                sendEvent(evt, null);
                return true;
            }
            instance.userManager.registerUser(userName, email, password1, ke.requestId, null);
            return true;
        }


        /// <summary>
        /// Only a string "2" in "version" selects setStylesheet2, because Equals compares the boxed
        /// value; a numeric 2 parsed from JSON is a long and falls through to the older format,
        /// whose cast requires a dictionary.
        /// </summary>
        private bool handleSetStylesheet(BratazoEvent ke)
        {
            Logger.debug("SeldeVik.handleSetStylesheet");
            if (ke.dict.ContainsKey("version") && ke.dict["version"].Equals("2")) {
                BratazoPopupManager.setStylesheet2(ke.dict["stylesheet"]);
            } else {
                stylesheet = (Dictionary<string, object>)ke.dict["stylesheet"];
            }
            return true;
        }


        /// <summary>
        /// Only logs the JavaScript error; returning true keeps the event away from the rules,
        /// which prevents it from looping back into JavaScript.
        /// </summary>
        private bool handleJsException(BratazoEvent ke)
        {
            Logger.debug("BratazoEngine.handleJsException " + ke.dict["where"] + " " + ke.dict["errorMessage"]);
            return true;
        }


        /// <summary>
        /// Both key and value must be strings, or the casts throw.
        /// </summary>
        private bool handleSetVar(BratazoEvent ke)
        {
            instance.userManager.setUserSetting((string)ke.dict["key"], (string)ke.dict["value"], null);
            return true;
        }

        /// <summary>
        /// Logs the text twice, once at the default priority and once at INFO.
        /// </summary>
        private bool handleLog(BratazoEvent ke)
        {
            string s = (string)ke.dict["text"];
            Logger.debug("JS: " + s);
            Logger.debug("JS: " + s, Logger.Priority.INFO);
            return true;
        }

        private bool openUrl(BratazoEvent ke)
        {
            string url = (string)ke.dict["url"];
            Application.OpenURL(url);
            return true;
        }


        // Event was received from rule engine or from server
        private void handleEvent(BratazoEvent ke)
        {
            Logger.debug("SeldeVik.handleEvent kind " + ke.kind + " " + Json.Serialize(redactSecrets(ke.dict)) + " mode=" + bratazoMode, Logger.Priority.INFO);
            // sendEventToServer stamps origin "client" on every dict it posts, and any dict
            // carrying that stamp stops here.
            if (ke.dict.ContainsKey("origin") && "client".Equals(ke.dict["origin"]))
            {
                Logger.debug("SeldeVik.handleEvent. Ignoring message from client.");
                return;
            }

            if (ke.kind == null)
            {
                if (ke.dict.ContainsKey("kind"))
                {
                    ke.kind = (string)ke.dict["kind"];
                }
                else
                {
                    Logger.debug("SeldeVik.handleEvent. Ignoring event with no kind.");
                    return;
                }
            }

            if (sdkDelegate != null)
            {
                Logger.debug("BratazoEngine.handleEvent: Sending to delegate " + sdkDelegate);
                sdkDelegate.EventReceived(ke);
            }
            else
            {
                Logger.debug("BratazoEngine.handleEvent: No sdkDelegate");
            }

            if (testDelegate != null)
            {
                testDelegate.EventReceived(ke);
            }

            // Try built-in event handlers first
            if (builtInHandlers.ContainsKey(ke.kind))
            {
                Func<BratazoEvent, bool> f = builtInHandlers[ke.kind];
                bool handled = f(ke);
                if (handled)
                {
                    return;
                }
            }


            // Special events first.
            if (ke.kind == "info")
            {
                pushResultEvent(ke, ke.requestId);
            }
            else if (ke.kind == "ruleNotFound")
            {
                // The rule engine wraps the unmatched event in "evt". A wrapped event that came
                // from the server is treated as a processed result instead of being posted again,
                // which avoids a loop between client and server.
                Dictionary<string, object> event1 = (Dictionary<string, object>)ke.dict["evt"];
                Logger.debug("Unhandled event " + Json.Serialize(redactSecrets(event1)));
                if (event1.ContainsKey("origin") && event1["origin"].Equals("server"))
                {
                    Logger.debug("SeldeVik.handleEvent. Not posting server response back to server.");
                    BratazoEvent ke2 = (BratazoEvent)Deserializer.instantiateFromData(typeof(BratazoEvent), event1);
                    ke2.dict = event1;
                    ke2.processed = true;
                    pushResultEvent(ke2, ke2.requestId);
                }
                else
                {
                    sendEventToServer(event1);
                }
            }
            else
            {
                // Before each event, the JavaScript globals currentUser and environment are
                // redefined, so the rules see the current user status and SDK version. The event
                // is then passed as a JSON literal together with its requestId in single quotes.
                String currUserJson = "var currentUser = " + instance.userManager.getUserStatusAsJson() + ";";
                currUserJson = currUserJson + "var environment = { 'sdkVersion': '" + BratazoVersion.shortVersion + "'};";
                jsRunner.executeJs(currUserJson);
                string eventJson = Json.Serialize(ke.dict);
                
                String js = "handleEventWithIdLocal(" + eventJson + ", '" + ke.requestId + "')";
                jsRunner.executeJs(js);
            }
        }

        /// <summary>
        /// Posts an event to the server through the data manager, unless it has no kind, its kind
        /// is one of the local-only kinds, or the user is not authenticated. The asynchronous
        /// callback either applies the onError policy or feeds each returned event back into
        /// handleEvent.
        /// </summary>
        private void sendEventToServer(Dictionary<string, object> evt)
        {
            // The status is fetched before any check, and stat must be non-null by the time the
            // authentication check reads it.
            UserStatus stat = instance.userManager.getUserStatus();

            if (!evt.ContainsKey("kind"))
            {
                Logger.debug("BratazoEngine.sendEventToServer: No event kind.");
                return;
            }
            string kind = (string)evt["kind"];
            // These kinds only come from this engine or from the rules, so they are never posted.
            if (kind == "networkError" || kind == "ruleNotFound" || kind == "info")
            {
                Logger.debug("BratazoEngine.sendEventToServer: Not sending to server: " + kind);
                return;
            }
            if (stat.status != "authenticated")
            {
                Logger.debug("BratazoEngine.sendEventToServer: No user logged in. Not sending to server.", Logger.Priority.INFO);
                return;
            }

            evt["game"] = BratazoAppId;
            evt["user"] = stat.userId;
            evt["origin"] = "client";
            if (preferredLanguage != null)
            {
                evt["preferredLanguage"] = preferredLanguage;
            }

            // Captured for the callback, so every reply event gets the original request id, or an
            // empty string when the event had none.
            string requestId = "";
            if (evt.ContainsKey("requestId"))
            {
                requestId = (string)evt["requestId"];
            }

            dm.sendEvent(evt, (KarmaDataResult<EventResult> arg) =>
            {
                // Both "fail" and "error" count as failure, and no reply events are handled in
                // that case.
                if (arg.status == "fail" || arg.status == "error")
                {
                    string kn = "?";
                    if (evt.ContainsKey("kind"))
                    {
                        kn = (string)evt["kind"];
                    }
                    Logger.debug("BratazoEngine.sendEventToServer: Processing of " + kn + " failed: " + arg.reason);

                    if (evt.ContainsKey("onError"))
                    {
                        string onError = (string)evt["onError"];
                        switch (onError)
                        {
                            case "ignore":
                                break;
                            // The networkError event carries the original requestId so that the
                            // rules or a waiting popup can react. Its onError is "ignore", and
                            // sendEventToServer refuses the networkError kind anyway, so it never
                            // goes to the server itself.
                            case "report":
                                // Forward networkError event to rule engine
                                Dictionary<string, object> event1 = new Dictionary<string, object>();
                                event1["kind"] = "networkError";
                                event1["onError"] = "ignore";
                                event1["requestId"] = requestId;
                                BratazoEvent ke2 = (BratazoEvent)Deserializer.instantiateFromData(typeof(BratazoEvent), event1);
                                ke2.dict = event1;
                                sendEvent(ke2, null);
                                break;
                            case "retry":
                                // Save locally and try later
                                saveUnsentEvent(evt);
                                break;
                            default:
                                Logger.debug("BratazoEngine.sendEventToServer: Unknown onError value " + evt["onError"]);
                                break;
                        }
                    }
                    else 
                    {
                        // Without onError, only network failures are retried
                        if (arg.status == "fail" && arg.reason == "networkError")
                        {
                            // Without an explicit policy, only a "fail" with reason "networkError"
                            // is saved for retry; an "error" status or any other reason is dropped
                            // after logging.
                            saveUnsentEvent(evt);
                        }
                    }

                    return null;
                }

                Logger.debug("Got server response" + arg.status + " " + arg.data);

                if (arg.data.events != null)
                {
                    // Reply events are handled from last to first: with [a, b, c], c reaches
                    // handleEvent first.
                    for (int i = arg.data.events.Count - 1; i >= 0; i--)
                    {
                        Dictionary<string, object> event1 = arg.data.events[i];

                        // We know that the toplevel object contains a deserializable event_result, but the events themselves may be any type from rules
                        BratazoEvent ke2 = (BratazoEvent)Deserializer.instantiateFromData(typeof(BratazoEvent), event1);
                        ke2.dict = event1;
                        ke2.requestId = requestId;

                        // Let the BratazoEngine know that this event should not be sent back to server
                        ke2.dict["origin"] = "server";
                        ke2.dict["requestId"] = requestId;

                        Logger.debug("    event " + ke2.kind);

                        // For example, timeCreated 1000 and a current time of 1003 give
                        // processingTime 3. The original time is also copied, so showMessage can
                        // log the age of the message.
                        if (evt.ContainsKey("timeCreated"))
                        {
                            int processingTime = unixTimestampNow() - (int)(long)evt["timeCreated"];
                            ke2.dict["processingTime"] = processingTime;
                            ke2.dict["originalRequestTime"] = evt["timeCreated"];
                        }

                        handleEvent(ke2);
                    }
                }

                return null;
            });
        }

        /// <summary>
        /// Only changes the threshold; pending messages are re-examined on the next Update by
        /// maybeNotifyPendingEvents, and by peekPendingEvents whenever a popup closes.
        /// </summary>
        public void setAllowedPriority(int p)
        {
            Logger.debug("BratazoEngine.setAllowedPriority " + p);
            allowedPriority = p;
        }

        /// <summary>
        /// Brings the request id into agreement between the field and the dict, checks that msg and
        /// dict["msg"] agree, notifies the subscriber for this kind, and then drops the event if it
        /// has no message. A message event is shown at once if it is the expected reply, and is
        /// otherwise queued in pendingEvents.
        /// </summary>
        void pushResultEvent(BratazoEvent evt, string requestId)
        {
            if (evt == null)
            {
                throw new Exception();
            }

            // An explicit requestId argument overrides both the field and the dict; a null
            // argument leaves the values already present in place.
            if (requestId != null)
            {
                evt.requestId = requestId;
                evt.dict["requestId"] = requestId;
            }
            if (evt.requestId == null && evt.dict.ContainsKey("requestId") && evt.dict["requestId"] != null)
            {
                evt.requestId = (string)evt.dict["requestId"];
            }
            if (!evt.dict.ContainsKey("requestId") || evt.dict["requestId"] == null)
            {
                evt.dict["requestId"] = evt.requestId;
            }

            Logger.debug("pushResultEvent reqId " + requestId + " evt.reqId " + evt.requestId + " " + Json.Serialize(redactSecrets(evt.dict)));
            Logger.debug("pushResultEvent msg=" + evt.msg + " ");
            // The invariant is that msg is non-null exactly when dict["msg"] is present and
            // non-null; a mismatch in either direction throws a plain Exception.
            if (evt.dict.ContainsKey("msg") && evt.msg == null)
            {
                Logger.debug("pushResultEvent. Event has dict[msg], but msg=null");
                throw new Exception();
            }
            if (evt.msg != null)
            {
                if (!evt.dict.ContainsKey("msg") || evt.dict["msg"] == null)
                {
                    Logger.debug("pushResultEvent. Event has msg!=null, but no dict[msg]");
                    throw new Exception();
                }
            }

            // Subscribers are called before the message checks, so they also receive events that
            // have no message and events that will sit in pendingEvents.
            if (eventSubscribers.ContainsKey(evt.kind))
            {
                Action<BratazoEvent> sub = eventSubscribers[evt.kind];
                sub.Invoke(evt);
            }
            else
            {
                Logger.debug("pushResultEvent: No subscriber for " + evt.kind);
                foreach (String s in eventSubscribers.Keys)
                {
                    Logger.debug("pushResultEvent: Subscriber exists for " + s);
                }
            }

            if (evt.msg == null)
            {
                Logger.debug("pushResultEvent. No message. Ignoring.");
                return;
            }

            // A matching reply is shown immediately through expectedResponseArrived, without the
            // bratazoMode, priority and isShowingPopup checks that maybeNotifyPendingEvents
            // applies.
            if (evt.dict.ContainsKey("requestId") && evt.dict["requestId"] != null && expectedResponse != null && expectedResponse.Equals(evt.dict["requestId"]))
            {
                expectedResponseArrived(evt);
            }
            else if (expectedResponse != null && evt.requestId != null && evt.requestId == expectedResponse)
            {
                expectedResponseArrived(evt);
            }
            else
            {
                Logger.debug("pushResultEvent. Adding to pending events. kind " + evt.kind);
                pendingEvents.Add(evt);
                Logger.debug("pushResultEvent. Pending events now " + pendingEvents.Count);
            }
        }

        /// <summary>
        /// Clears the expectation before showing the popup, so closePopup later treats the sequence
        /// as no longer waiting.
        /// </summary>
        private void expectedResponseArrived(BratazoEvent ke)
        {
            Logger.debug("SeldeVik.expectedResponseArrived");
            expectedResponse = null;
            showMessage(ke);
        }

        private void expectResponse(String requestId)
        {
            Logger.debug("SeldeVik.expectResponse: Expecting " + requestId);
            expectedResponse = requestId;
        }

        /// <summary>
        /// Reports whether another popup is about to follow, without removing anything from the
        /// list. With an expected id, only a matching event counts, and finding one also clears
        /// expectedResponse. Without one, the first message event whose priority is at least
        /// allowedPriority counts: with allowedPriority 50 and priorities 10 and 60, the result is
        /// true. Events without a message are skipped.
        /// </summary>
        bool peekPendingEvents()
        {
            if (expectedResponse != null)
            {
                for (int i = 0; i < pendingEvents.Count; i++)
                {
                    BratazoEvent o = pendingEvents[i];
                    if ((o.requestId != null && o.requestId == expectedResponse) ||
                        (o.dict.ContainsKey("requestId") && o.dict["requestId"] != null && o.dict["requestId"] == expectedResponse))
                    {
                        expectedResponse = null;
                        Logger.debug("BratazoEngine.peekPendingEvents: Found another event (1)");
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < pendingEvents.Count; i++)
                {
                    BratazoEvent o = pendingEvents[i];
                    int p = BratazoEngine.MAX_PRIORITY; // No message means no blocking
                    if (o.msg == null)
                    {
                        continue;
                    }
                    if (o.msg != null)
                    {
                        p = o.msg.priority;
                    }

                    if (p >= allowedPriority)
                    {
                        Logger.debug("BratazoEngine.peekPendingEvents: Found another event (2)");
                        return true;
                    }
                }
			}
            return false;
        }                  

        /// <summary>
        /// Only the first popup of a sequence notifies the delegates and calls enterPopupSequence.
        /// Later popups, whether chained replies or resurrected stacked ones, only set
        /// isShowingPopup again.
        /// </summary>
        public void popupOpened() {
            bool initial = false;
            initial = !inDialogueSequence;
            isShowingPopup = true;
            inDialogueSequence = true;
            if (initial)
            {
                if (sdkDelegate != null)
                {
                    sdkDelegate.BratazoPopupOpened();
                }
                if (testDelegate != null)
                {
                    testDelegate.BratazoPopupOpened();
                }
            }
            if (initial)
            {
                popupManager.enterPopupSequence();
            }
        }

        /// <summary>
        /// Ends the current popup in one of three ways. If another eligible event is pending, the
        /// window is destroyed and isShowingPopup cleared, so the next Update shows that event
        /// within the same sequence. If nothing is expected and the stack is empty, the sequence
        /// ends and the delegates get BratazoPopupClosed. Otherwise only the window is destroyed. A
        /// waiting animation or a resurrected stacked popup then follows.
        /// </summary>
        void closePopup(bool dontDestroyPopup)
        {
            Logger.debug("SeldeVik.closePopup: current: " + popupManager + ", stack size " + messageStack.Count);

            if (dontDestroyPopup)
            {
                // Sometimes we need to go to a state where we're waiting for another popup (add friend) or do another popup (questionnaire)
            }
            else
            {
                messageStack.Pop();
            }

            if (peekPendingEvents())
            {
                popupManager.destroyWindow();
                isShowingPopup = false;
            }
			else
			if (expectedResponse == null && messageStack.Count == 0)
			{
				isShowingPopup = false;
				inDialogueSequence = false;
				popupManager.exitPopupSequence();

				if (sdkDelegate != null)
				{
					sdkDelegate.BratazoPopupClosed();
				}
				if (testDelegate != null)
				{
					testDelegate.BratazoPopupClosed();
				}
			}
			else {
				popupManager.destroyWindow();
			}

			currentPopupEvent = null;

            if (expectedResponse != null)
            {
                // We might have clicked an option that calls for another window.
                popupManager.startWaitingAnimation();
            }
            else if (messageStack.Count > 0)
            {
                // Resurrect
                Logger.debug("SeldeVik.closePopup. Resurrecting stacked popup");
                // The event is popped here, and showMessage pushes it back, so the stack depth is
                // restored while it is visible again.
                BratazoEvent evt = messageStack.Pop();
                popupManager.startWaitingAnimation();
                showMessage(evt);
            }
            Logger.debug("SeldeVik.closePopup. Finished. isShowingPopup=" + isShowingPopup);
        }

        // When no popup is shown, check if there're any messages waiting with priority higher than
        // the allowed priority. If so, show the message.
        private void maybeNotifyPendingEvents()
        {
            if (!isShowingPopup)
            {
                BratazoEvent msgToShow = null;

                if (expectedResponse != null)
                {
                    for (int i = 0; i < pendingEvents.Count; i++)
                    {
                        BratazoEvent o = pendingEvents[i];
                        if ((o.requestId != null && o.requestId == expectedResponse) ||
                            (o.dict.ContainsKey("requestId") && o.dict["requestId"] != null && o.dict["requestId"] == expectedResponse))
                        {
                            if (UnityEngine.Debug.isDebugBuild)
                            {
                                Logger.debug("SeldeVik.maybeNotifyPendingEvents. Clearing expectedResponse");
                            }
                            expectedResponse = null;
                            msgToShow = o;
                            pendingEvents.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {

                    for (int i = 0; i < pendingEvents.Count; i++)
                    {
                        BratazoEvent o = pendingEvents[i];
                        int p = BratazoEngine.MAX_PRIORITY; // No message means no blocking
                        if (o.msg == null)
                        {
                            Logger.debug("BratazoEngine.maybeNotifyPendingEvents. msg == null, ignoring, kind = " + o.kind);
                            continue;
                        }
                        if (o.msg != null) {
                            p = o.msg.priority;
                        }
                        Logger.debug("SeldeVik.maybeNotifyPendingEvents. Checking " + p + " >= " + allowedPriority);
                        if (p >= allowedPriority)
                        {
                            if (UnityEngine.Debug.isDebugBuild)
                            {
                                Logger.debug("SeldeVik.maybeNotifyPendingEvents. Found first msg with allowed priority. kind= " + o.kind);
                            }
                            msgToShow = o;
                            Logger.debug("SeldeVik.maybeNotifyPendingEvents. Removing index " + i + " from " + pendingEvents.Count);
                            pendingEvents.RemoveAt(i);
                            Logger.debug("SeldeVik.maybeNotifyPendingEvents. Remaining " + pendingEvents.Count);
                            break;
                        }
                    }
                }
                if (msgToShow != null)
                {
                    // The chosen event has already been removed from pendingEvents, so when
                    // bratazoMode is not "visible" the message is discarded rather than kept for
                    // later.
                    if (bratazoMode == null || !bratazoMode.Equals("visible"))
                    {
                        Logger.debug("BratazoEngine.maybeNotifyPendingEvents: Not sending. bratazoMode = " + bratazoMode, Logger.Priority.INFO);
                    } else {
                        showMessage(msgToShow);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the sequence open, stops any waiting animation, applies the saved stylesheet, and
        /// pushes the event before asking the delegates. If sdkDelegate returns true, the popup
        /// manager is not called, but the event stays on the stack and isShowingPopup stays true.
        /// </summary>
        private void showMessage(BratazoEvent evt)
        {
            Logger.debug("BratazoEngine.showMessage");
            popupManager = BratazoPopupManager.instance;

            currentPopupEvent = evt;

            popupOpened();

            // Only logs the age: an originalRequestTime of 100 and a current time of 130 give an
            // age of 30 seconds.
            if (evt.dict.ContainsKey("originalRequestTime"))
            {
                int requestTime = (int)(long)evt.dict["originalRequestTime"];
                int age = unixTimestampNow() - requestTime;
                Logger.debug("BratazoEngine.showMessage. Message age = " + age);
            }

            popupManager.stopWaitingAnimation();

            if (stylesheet != null)
            {
                popupManager.setStylesheet(stylesheet);
            }

            messageStack.Push(evt);

            bool handled = false;
            if (sdkDelegate != null)
            {
                handled = sdkDelegate.MessageReceived(evt);
            }
            if (testDelegate != null)
            {
                testDelegate.MessageReceived(evt);
            }
            if (handled)
            {
                return;
            }

            // The popup manager reports button presses back through performPopupAction, which
            // always ends by calling closePopup.
            popupManager.ShowMessage(evt.msg, performPopupAction);
        }

        /// <summary>
        /// Handles a popup button. The "options" list may request dontDestroyPopup, and the
        /// "action" may be closePopup (no extra work), sendEvent or function. Any other action, or
        /// no action at all, still closes the popup. Always returns null.
        /// </summary>
        public object performPopupAction(Dictionary<string, object> arg)
        {
            bool dontDestroyPopup = false;
            if (arg.ContainsKey("action"))
            {
                if (arg.ContainsKey("options"))
                {
                    List<object> options = (List<object>)arg["options"];
                    foreach (object o in options)
                    {
                        if (o.Equals("dontDestroyPopup"))
                        {
                            Logger.debug("performPopupAction: Setting 'dontDestroyPopup'");
                            dontDestroyPopup = true;
                        }                       
                    }
                }
                string action = (string)arg["action"];
                if (action.Equals("closePopup"))
                {
                    Logger.debug("Closing popup");
                }
                else if (action.Equals("sendEvent"))
                {
                    Logger.debug("window delegate: getting params from action");

                    // evt.dict is the very dictionary held in arg["evt"], and every other key
                    // except label, action and evt is copied into it. For example,
                    // {"label":"OK","action":"sendEvent","evt":{"kind":"answer"},"choice":2}
                    // produces {"kind":"answer","choice":2}. "options" is not excluded, so it is
                    // copied too when present.
                    BratazoEvent evt = new BratazoEvent(); // The enclosing event
                    evt.dict = (Dictionary<string, object>)arg["evt"];

                    foreach (string key in arg.Keys)
                    {
                        if (key != "label" && key != "action" && key != "evt")
                        {
                            Logger.debug("window delegate: " + key + " -> " + (Array.IndexOf(secretKeys, key) >= 0 ? "***" : arg[key]));
                            evt.dict[key] = arg[key];
                        }
                    }
                    // sendEvent only queues the event, so the expectation is in place before the
                    // event is handled. closePopup then sees expectedResponse set and starts the
                    // waiting animation.
                    string reqId = sendEvent(evt, null);
                    expectResponse(reqId);
                }
                else if (action.Equals("function"))
                {
                    // par["function"] names a function registered through registerFunction.
                    // Unknown names do nothing, and exceptions thrown by the function are logged
                    // and not rethrown.
                    Dictionary<string, object> par = (Dictionary<string, object>)arg["param"];
                    foreach (string key in par.Keys)
                    {
                        Logger.debug("    " + key + " -> " + par[key]);
                    }
                    string fun = (string)par["function"];
                    Action<Dictionary<string, object>> f;
                    functions.TryGetValue(fun, out f);
                    if (f != null)
                    {
                        try
                        {
                            f.Invoke(par);
                        }
                        catch (Exception e)
                        {
                            Logger.debug("registered function " + fun + " threw exception " + e);
                        }
                    }
                }
            }

            closePopup(dontDestroyPopup);

            return null;
        }

        /// <summary>
        /// Refreshes the JavaScript currentUser global when the runner exists; before the JsRunner
        /// bootstrap state, the change only takes effect at the next handleEvent, which sets the
        /// global again.
        /// </summary>
        public void currentUserChanged()
        {
            Logger.debug("#################### CURRENT USER CHANGED");
            string currUserJson = "var currentUser = " + instance.userManager.getUserStatusAsJson() + ";";
            if (jsRunner != null)
            {
                jsRunner.executeJs(currUserJson);
            }
        }

        /// <summary>
        /// Accepts either Base64-encoded UTF-8 JSON or raw JSON: raw text such as {"kind":"x"} is
        /// not valid Base64, so decoding throws and the text is used as is. A single object becomes
        /// one event; a list becomes one event per element. Only the single-object branch catches
        /// exceptions raised while handling.
        /// </summary>
        public void handleCallbackFromJs(String msg)
        {
            Logger.debug("BratazoEngine.handleCallbackFromJs: ");
            if (msg == null)
            {
                Logger.debug("BratazoEngine.handleCallbackFromJs: Ignoring null message (1).");
                return;
            }
            if (msg == "null")
            {
                Logger.debug("BratazoEngine.handleCallbackFromJs: Ignoring null message (2).");
                return;
            }

            string msgJson = string.Empty;

            try
            {
                byte[] data = Convert.FromBase64String(msg);
                msgJson = Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                msgJson = msg;
            }

            Logger.debug("BratazoEngine.handleCallbackFromJs: Value: " + Json.Serialize(redactSecrets(Json.Deserialize(msgJson))));

            object o = Json.Deserialize(msgJson);

            if (o == null)
            {
                Logger.debug("BratazoEngine.handleCallbackFromJs: Ignoring null message (3).");
                return;
            }

            Logger.debug("BratazoEngine.handleCallbackFromJs: Type " + o.GetType());

            // The type comparisons are exact. In the List<object> branch each element is cast to a
            // dictionary, so a non-object element throws out of this method.
            if (o.GetType() == typeof(Dictionary<string, object>))
            {
                try
                {
                    BratazoEvent ke = (BratazoEvent)Deserializer.instantiateFromData(typeof(BratazoEvent), o);
                    ke.dict = (Dictionary<string, object>)o;
                    handleEvent(ke);
                }
                catch (Exception)
                {
                    Logger.debug("BratazoEngine.handleCallbackFromJs: Cannot read or handle data");
                }
            }
            else if (o.GetType() == typeof(List<Dictionary<string, object>>))
            {
                List<Dictionary<string, object>> l = (List<Dictionary<string, object>>)o;
                foreach (Dictionary<string, object> ml in l) {
                    BratazoEvent ke = (BratazoEvent)Deserializer.instantiateFromData(typeof(BratazoEvent), ml);
                    ke.dict = ml;
                    handleEvent(ke);
                }
            }
            else if (o.GetType() == typeof(List<object>))
            {
                List<object> l = (List<object>)o;
                foreach (object mo in l)
                {
                    Dictionary<string, object> ml = (Dictionary<string, object>)mo;
                    BratazoEvent ke = (BratazoEvent)Deserializer.instantiateFromData(typeof(BratazoEvent), ml);
                    ke.dict = ml;
                    handleEvent(ke);
                }
            }
            else
            {
                Logger.debug("BratazoEngine.handleCallbackFromJs: Cannot interpret object " + o.GetType());
            }
        }

        /// <summary>
        /// Runs each stored script in order and then marks the database as loaded; it does nothing
        /// while no code has been set.
        /// </summary>
        public void loadDatabase()
        {
            if (databaseCode != null)
            {
                foreach (string s in databaseCode)
                {
                    jsRunner.executeJs(s);
                }
                databaseLoaded = true;
            }
        }

        /// <summary>
        /// Before ready, the code is only stored, and the LoadRules bootstrap state runs it once
        /// the rules are loaded.
        /// </summary>
        public void setDatabase(List<string> code)
        {
            databaseCode = code;
            if (ready)
            {
                Logger.debug("BratazoEngine.setDatabase: Ready, loading");
                loadDatabase();
            }
            else
            {
                Logger.debug("BratazoEngine.setDatabase: Nor ready");
            }
        }

        /// <summary>
        /// Runs immediately, so jsRunner must already exist.
        /// </summary>
        public void updateDatabase(string code)
        {
            jsRunner.executeJs(code);
        }

        // Initialisation steps

        public void bootstrap()
        {
            string state = bootstrapNextState;
            bootstrapNextState = null;
            Logger.debug("BratazoEngine.bootstrap: " + state + " ########################################## ready = " + ready);
            switch (state)
            {
                case "Initial":
                    database = new Database();
                    userManager = new UserManager();
                    // The stored mode is restored before any server data arrives, so popups can
                    // already be shown in a previously chosen mode.
                    string storedMode = userManager.getExpGroupByName("bratazoMode");
                    if (storedMode != null)
                    {
                        bratazoMode = storedMode;
                        Logger.debug("BratazoEngine.bootstrap: stored bratazoMode " + bratazoMode);
                    }
                    server = new Server();
                    dm = new DataManager();
                    if (!userManagerInitialised)
                    {
                        userManager.init(this);
                        userManagerInitialised = true;
                    }
                    bootstrapNextState = "LocalServer";
                    break;
                case "LocalServer":
                    localServer = new LocalServer();
                    // Nothing advances until the server reports that it has started, because the
                    // callback alone sets the next state.
                    localServer.start(embeddingScript, () =>
                    {
                        Debug.Log("BratazoEngine.Start: LocalServer started. Port = " + localServer.port);
                        bootstrapNextState = "JsRunner";
                    });
                    break;
                case "JsRunner":
                    jsRunner = new JsRunner();
                    // The runner needs the local server's port, which is why LocalServer comes
                    // first.
                    jsRunner.setLocalServerPort(localServer.port);
                    jsRunner.start(embeddingScript, () =>
                    {
                        Debug.Log("BratazoEngine.Start: JsRunner started.");
                        bootstrapNextState = "GetRulesFromServer";
                    });
                    break;
                case "GetRulesFromServer":
                    // Read rules from either 'package' URi or from server
                    if (rulesText != null)
                    {
                        bootstrapNextState = "LoadRules";
                    }
                    else
                    {
                        getRulesFromServer((bool success) =>
                        {
                            if (success)
                            {
                                bootstrapNextState = "LoadRules";
                            }
                            else
                            {
                                // Try again later...
                                bootstrapNextState = "GetRulesFromServer";
                                // A failed fetch repeats this same state after 900 skipped frames,
                                // indefinitely, until it succeeds.
                                bootstrapWait = 900;
                            }
                        });
                    }
                    break;
                case "LoadRules":
                    // From this step on, webViewReady lets Update drain eventQueue into
                    // handleEvent, and database code set earlier is run once, after the rules.
                    jsRunner.loadRules(rulesText);

                    Logger.debug("WEB VIEW READY");
                    webViewReady = true;

                    if (!databaseLoaded && databaseCode != null)
                    {
                        loadDatabase();
                    }

                    bootstrapNextState = "WaitForCompletion";
                    break;
                case "WaitForCompletion":
                    // Polls every 30 frames. Once both components are ready, no next state is set,
                    // so notifyReady runs once and the bootstrap stops.
                    if (database.ready == true && userManager.ready == true)
                    {
                        Debug.Log("****************************************************************** ALL COMPONENTS READY");
                        // Invoke user callback on 'ready'
                        notifyReady();
                    }
                    else
                    {
                        Debug.Log("BratazoEngine.waitForCompletion. db " + database.ready + " um " + userManager.ready);
                        bootstrapNextState = "WaitForCompletion";
                        bootstrapWait = 30;
                    }
                    break;
                default:
                    Logger.debug("bootstrap: Unknown state " + state);
                    break;
            }
        }
        
        
        // Launch the components needed by the rule engine
        public void Start(MonoBehaviour es)
        {
            Debug.Log("SELDEVIK START " + es.GetInstanceID());

            embeddingScript = es;
            bootstrapNextState = "Initial";
        }

        /// <summary>
        /// Reports false when the schedule request fails, when the schedule has no "bratazoAssets"
        /// entry, when that entry is empty, or when the asset fetch does not return "success".
        /// Otherwise it stores the first package's "assets/rules" text in rulesText and reports
        /// true.
        /// </summary>
        private void getRulesFromServer(Action<bool> cb)
        {
            dm.getSchedule((KarmaDataResult<Schedule> schres) =>
            {
                if (schres.status == "fail")
                {
                    Logger.debug("SeldeVik.Start: Get schedule failed: " + schres.reason);
                    cb.Invoke(false);
                    return null;
                }
                Logger.debug("GOT SCHEDULE " + schres.data.content);
                if (schres.data.content.ContainsKey("bratazoAssets"))
                {
                    List<Package> packages = schres.data.content["bratazoAssets"];
                    foreach (Package p in packages)
                    {
                        Logger.debug("    PACKAGE " + p.packageId);
                    }
                    if (packages.Count > 0) {

                        Package firstPackage = packages[0];

                        // Use the first package in schedule

                        String url = "package://" + firstPackage.packageId + "/assets/rules";

                        Logger.debug("After getting schedule: Getting " + url);
                        
                        AssetCache.getAssetFromPackage(firstPackage, "assets/rules", (KarmaDataResult<object> arg) =>
                        {
                            if (arg.status.Equals("success"))
                            {
                                rulesText = (string)arg.data;
                                // The checksum is only logged.
                                string md5 = Asset.Md5Sum(rulesText);
                                Logger.debug("Rules text md5: " + md5);
                                cb.Invoke(true);
                            }
                            else
                            {
                                cb.Invoke(false);
                            }
                            return null;
                        });
                    }
                    else
                    {
                        cb.Invoke(false);
                    }
                }
                else
                {
                    cb.Invoke(false);
                }
                return null;
            });
        }

        // Save event locally and try later
        private void saveUnsentEvent(Dictionary<string, object> evt)
        {
            string baseDir = Application.persistentDataPath;
            string filename = "EVT" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ"); // ISO 8601 roundtrip format
            string fullPath = baseDir + "/" + filename;
            Logger.debug("Writing " + fullPath);
            string json = Json.Serialize(evt);
            byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
            FileStream fileStream = System.IO.File.OpenWrite(fullPath);
            fileStream.Write(jsonBytes, 0, jsonBytes.Length);
            fileStream.Close();
        }

        /// <summary>
        /// Each file is read in 16 KB chunks and deleted before its event is posted again through
        /// sendEventToServer. If that post fails again under a retry rule, saveUnsentEvent writes a
        /// new file with a new timestamp. Files are handled in the order Directory.GetFiles returns
        /// them.
        /// </summary>
        private void sendUnsentEvents()
        {
            string baseDir = UnityEngine.Application.persistentDataPath;
            string[] filePaths = Directory.GetFiles(baseDir);
            foreach (string filePath in filePaths)
            {
                string filename = Path.GetFileName(filePath);
                string fullPath = baseDir + "/" + filename;

                // Only send your own files
                if (!filename.StartsWith("EVT"))
                {
                    continue;
                }

                Logger.debug("Reading " + fullPath);

                System.IO.MemoryStream byteStream = new System.IO.MemoryStream();
                FileStream fileStream = System.IO.File.OpenRead(fullPath);
                byte[] buf = new byte[16384];
                int count;

                while ((count = fileStream.Read(buf, 0, buf.Length)) > 0)
                {
                    byteStream.Write(buf, 0, count);
                }
                fileStream.Close();

                System.IO.File.Delete(fullPath);

                byte[] jsonBytes = byteStream.ToArray();
                string json = Encoding.UTF8.GetString(jsonBytes);
                Dictionary<string, object> evt = (Dictionary<string, object>)Json.Deserialize(json);

                sendEventToServer(evt);
            }
        }

        /// <summary>
        /// Returns whole seconds since the Unix epoch, truncated toward zero: 90.7 seconds becomes
        /// 90. Only the difference between DateTimeOffset.UtcNow and the zero-offset epoch feeds
        /// the result; the other values are only logged.
        /// </summary>
        private int unixTimestampNow()
        {
            DateTime u1 = DateTime.UtcNow;
            DateTimeOffset u2 = DateTimeOffset.UtcNow;
            DateTimeOffset uo = u2.ToUniversalTime();
            DateTimeOffset b1 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTimeOffset b2 = new DateTimeOffset(1970, 1, 1, 0, 0, 0, new TimeSpan(0));
            Logger.debug("u1 " + u1 + " u2 " + u2 + "/" + u2.ToUniversalTime() + " b1 " + b1 + " b2 " + b2);
            int unixTimestamp = (int)(u2.Subtract(b2)).TotalSeconds;
            Logger.debug("timestamp " + unixTimestamp);
            return unixTimestamp;
        }

        /// <summary>
        /// Callable from any thread; the action runs during a later Update, in first-in first-out
        /// order.
        /// </summary>
        public void executeOnMainThread(Action act)
        {
            lock (executeOnMainThreadQueue)
            {
                executeOnMainThreadQueue.Enqueue(act);
            }
        }

        /// <summary>
        /// Each frame, in order: count down or run one bootstrap step, run the queued main-thread
        /// actions, drain eventQueue if the rules are loaded, maybe show one pending message, and
        /// every 900 frames resend saved events.
        /// </summary>
        public void Update()
        {
            if (bootstrapWait > 0)
            {
                bootstrapWait--;
            }
            else
            {
                if (bootstrapNextState != null)
                {
                    bootstrap();
                }
            }

            // Each action runs outside the lock, so it can enqueue further actions, and those also
            // run in this same loop.
            while (executeOnMainThreadQueue.Count > 0)
            {
                Action act;
                lock (executeOnMainThreadQueue)
                {
                    act = executeOnMainThreadQueue.Dequeue();
                }
                act.Invoke();
            }
            // Events that handlers queue through sendEvent during this loop are handled in the
            // same frame.
            while (eventQueue.Count > 0 && webViewReady)
            {
                BratazoEvent ke = eventQueue[0];
                eventQueue.RemoveAt(0);
                handleEvent(ke);
            }

            maybeNotifyPendingEvents();

            frameCount++;
            if (frameCount >= 900)  // once every 15 sec if running at 60dps
            {
                frameCount = 0;
                sendUnsentEvents();
            }
        }
    }
}
