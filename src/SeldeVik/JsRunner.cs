/*
 * Hosts a Jurassic JavaScript engine and bridges it to the native engine in both directions. start
 * registers print, bratazoCallback and a Bratazo object on the engine. It then runs a prelude that
 * defines sendMessage, log, handleEventWithIdLocal and script wrappers such as user_eng. loadRules
 * runs rule scripts in fragments and calls their initFuncs before marking the component ready.
 * Script calls to Bratazo.call become dictionaries, are dispatched synchronously by
 * callNativeFunction and come back as a status/data/reason object, while sendMessage pushes JSON
 * strings back through engineDispatcher to BratazoEngine.instance. start must run before
 * loadRules, since rule code uses the prelude's functions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jurassic;
using Jurassic.Library;

namespace SeldeVik {
    /// <summary>
    /// Owns one ScriptEngine for its lifetime. Every script run here shares that engine's globals,
    /// so functions and variables defined by the prelude or by one rule fragment are visible to
    /// later scripts.
    /// </summary>
    public class JsRunner : EngineComponent {
        private int localServerPort;

        // Jurassic init
        ScriptEngine engine = new ScriptEngine() ;

        /// <summary>
        /// Passes the component name to EngineComponent.
        /// </summary>
        public JsRunner() : base("JsRunner") {}

        /// <summary>
        /// Target of the global bratazoCallback. The prelude's sendMessage calls it with JSON text,
        /// which is forwarded unparsed to BratazoEngine.instance.handleCallbackFromJs. Being
        /// static, it reaches the engine through the singleton rather than through this runner.
        /// </summary>
        public static void engineDispatcher(string s) {
            Logger.debug("SeldeVik.engineDispatcher " + s);
            BratazoEngine.instance.handleCallbackFromJs (s);
            }

        /// <summary>
        /// Target of the script-side print global; output goes only to the debug log.
        /// </summary>
        public static void enginePrint(string s) {
            Logger.debug("  HELLO " + s);
            }

        public void setLocalServerPort(int p) {
            localServerPort = p;
            Debug.Log ("JsRunner.setLocalServerPort " + localServerPort);
        }

        public static void helloJs() {
            Debug.Log ("JsRunner.helloJs()");
        }

        /// <summary>
        /// The three globals are registered before the prelude runs, so the prelude's functions
        /// find print, bratazoCallback and Bratazo when they are called. readyCallback then runs
        /// synchronously, and it runs even if the main prelude threw, because executeJs swallows
        /// those errors. An exception from the first sendMessage definition would instead propagate
        /// out of start and skip the callback. A null callback is skipped.
        /// </summary>
        public void start(MonoBehaviour embeddingScript, Action readyCallback) {
            Logger.debug ("SeldeVik.JsRunner: Using Jurassic");
            engine.SetGlobalFunction("print", new DispatchMessage(enginePrint)) ;
            engine.SetGlobalFunction("bratazoCallback", new DispatchMessage(engineDispatcher)) ;
            // Only call is marked JSFunction, so it is Bratazo's one script method. The object
            // holds this runner so that calls land in callNativeFunction.
            engine.SetGlobalValue("Bratazo", new BratazoJsSupport(engine, this)) ;

            loadInitialJs() ;

            if (readyCallback != null)
                readyCallback();
        }

        /// <summary>
        /// Runs code on the shared engine and discards any result: the return value is null on
        /// success and on failure alike. Any exception, including syntax errors and uncaught script
        /// errors, is caught and logged together with the offending code, so callers cannot tell
        /// whether the script ran.
        /// </summary>
        public object executeJs(string c) {
            try {
                engine.Execute(c);
            } catch (Exception exc) {
                Logger.debug("JsRunner.executeJs: Got exception " + exc);
                Logger.debug("JsRunner.executeJs: " + exc.GetType().ToString() + ": " + exc.ToString(), Logger.Priority.INFO);
                Logger.debug("JsRunner.executeJs: Was executing " + c);
            }
            return null;
        }

        /// <summary>
        /// Defines the script-side runtime that rules build on, in two parts. sendMessage is
        /// defined through engine.Execute directly, so a failure there propagates to start. The
        /// rest goes through executeJs, where failures are only logged.
        /// </summary>
        public void loadInitialJs() {
            Logger.debug("Loading initial JS script.") ;
            // sendMessage serialises its argument with JSON.stringify and hands the text to
            // bratazoCallback, which reaches engineDispatcher; the prelude uses it for rule
            // results, missing rules and exceptions.
            engine.Execute(
                "function sendMessage(d) { " +
                "  var m = JSON.stringify(d); " +
                "  bratazoCallback(m);" +
                "}"
            );

            // The prelude built below first defines log, which forwards any value to
            // system_eng/log through Bratazo.call and returns 'Log OK' or the error text.
            // handleEventWithIdLocal(evt, requestId) reads rules[evt.kind]. rules is not defined
            // here, and if no script has defined it the lookup throws and the catch reports it.
            // With no matching rule it sends ruleNotFound. Otherwise it stamps requestId onto the
            // result, or onto each element of an array result. A rule returning null or undefined
            // reaches the non-array branch, where setting requestId throws, so a jsException is
            // sent instead.
            string xstr = string.Empty ;

            string debugCode = "" ;

            // Each wrapper built below calls Bratazo.call with c naming its group, f naming the
            // function and the arguments under fixed keys. It returns res.data when res.status is
            // 'success' and null otherwise, so a failed call and a genuine null result look the
            // same to rules. Database creates one instance of each group plus getObject, and the
            // globals user_eng, cause_eng, game_eng, exp_eng and system_eng alias its members. The
            // prelude makes no native call while loading, because the log lines that would are
            // commented out.
            executeJs (
                debugCode + xstr + 

                "\n\n\n"+

                "\t\tfunction log(obj) { \n" +
                "\ttry {\n" +
                "\tBratazo.call({'c': 'system_eng', 'f': 'log', data:obj});  \n" +
                "\t}\n" +
                "\tcatch (exc) {\n" +
                "\treturn 'log: ' + exc;\n" +
                "\t}\n" +
                "\treturn 'Log OK';\n" +
                "        }\n\n" +

     	       "\t\tfunction handleEventWithIdLocal(evt, requestId) {\n"+
                "\t\t\ttry {\n"+
                "                log('handleEventWithIdLocal: Processing ' + JSON.stringify(evt));\n"+
                "\t\t\t\tvar rule = rules[evt.kind];\n"+
                "\t\t\t\tif (typeof(rule) == 'undefined') {\n"+
                "\t\t\t\t    sendMessage({kind: 'ruleNotFound', evt: evt, requestId: requestId });\n"+
                "\t\t\t\t\treturn;\n"+
                "\t\t\t\t}\n"+
                "\t\t\t\tvar res = rule(evt);\n"+
                "\n" +
                "\t\t\t\tif (res != null && Array.isArray(res)) {\n" +
                "\t\t\t\t    for (rix in res) { res[rix].requestId = requestId }\n" +
                "\t\t\t\t}\n" +
                "\t\t\t\telse {\n" +
                "\t\t\t\t    res.requestId = requestId;\n" +
                "                }\n" +
                "\t\t\t\tsendMessage(res);\n" +
                "\t\t\t}\n"+
                "\t\t\tcatch (exc) {\n"+
                "\t\t\t    sendMessage({kind: 'jsException', where: 'ruleExecution', errorMessage: exc.message, stack:exc.stack, requestId: requestId, evt: evt });\n"+
                "\t            return 'jsException ' + exc.message;\n"+
                "\t\t\t}\n"+
                "\t        return 'OK';\n"+
                "        }\n\n" +

                "\n"+
                "        function UserEng() {\n" +
                "            this.getCurrentUser = function() {\n" +
                "                //log('UserEng.getCurrentUser Bratazo=' + Bratazo);\n" +
                "                var res = Bratazo.call({'c': 'user_eng', 'f': 'getCurrentUser'});\n" +
                "                //log('UserEng.getCurrentUser returning ' + JSON.stringify(res));\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n" +
                "\n"+
                "\t\t\tthis.getCurrentUserStatus = function() {\n"+
                "\t\t\t\t//log('UserEng.getCurrentUserStatus Bratazo=' + Bratazo);\n"+
                "\t\t\t\tvar res = Bratazo.call({'c': 'user_eng', 'f': 'getCurrentUserStatus'});\n"+
                "\t\t\t\t//log('UserEng.getCurrentUser returning ' + JSON.stringify(res));\n" +
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "\t\t\t}\n"+
                "\n"+
                "\t\t\tthis.getUser = function(userId) {\n" +
                "                //log('UserEng.getUser ' + userId);\n"+
                "                var res = Bratazo.call({'c': 'user_eng', 'f': 'getUser', 'userId': userId});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n"+
                "\n"+
                "            this.getUserCollection = function(userId, collId) {\n" +
                "                var res = Bratazo.call({'c': 'user_eng', 'f': 'getUserCollection', 'userId': userId, 'collId': collId});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n" +
                "\n" +
                "            this.getUserAchievement = function(userId) {\n" +
                "                //log('UserEng.getUserAchievement ' + userId);\n"+
                "                var res = Bratazo.call({'c': 'user_eng', 'f': 'getUserAchievement', 'userId': userId});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n"+
                "\n"+
                "            this.getUserFriends = function(userId) {\n"+
                "                //log('UserEng.getUserFriends ' + userId);\n"+
                "                var res = Bratazo.call({'c': 'user_eng', 'f': 'getUserFriends', 'userId': userId});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n"+
                "\n"+
                "            this.getSupports = function(query) {\n"+
                "                //log('UserEng.getSupports ' + query);\n"+
                "                var res = Bratazo.call({'c': 'user_eng', 'f': 'getSupports', 'query': query});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n"+
                "\n"+
                "            this.getUserSettings = function(userId, query) {\n"+
                "                //log('UserEng.getUserSettings ' + query);\n"+
                "                var res = Bratazo.call({'c': 'user_eng', 'f': 'getUserSettings', 'userId': userId, 'query': query});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n"+
                "\n"+
                "\t\t\tthis.getUserSetting = function(userId, gameId, name) {\n" +
                "\t\t\t\t//log('UserEng.getUserSetting ' + userId + ' ' + name);\n"+
                "\t\t\t\tvar res = Bratazo.call({'c': 'user_eng', 'f': 'getUserSetting', 'userId': userId, 'gameId': gameId, 'name': name});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "\t\t\t}\n"+
                "\n" +
                "\t\t\tthis.setUserSetting = function(userId, gameId, name, value) {\n" +
                "\t\t\t    //log('UserEng.getUserSetting ' + userId + ' ' + name);\n"+
                "\t\t\t\tvar res = Bratazo.call({'c': 'user_eng', 'f': 'setUserSetting', 'userId': userId, 'gameId': gameId, 'name': name, 'value': value});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "\t\t\t}\n"+
                "\n" +
                "\t\t    this.getUserExpGroups = function(userId) {\n" +
                "\t\t        //log('UserEng.getUserExpGroups ' + userId);\n"+
                "\t\t        var res = Bratazo.call({'c': 'user_eng', 'f': 'getUserExpGroups', 'userId': userId});\n"+
                "\t\t        if (res.status == 'success') return res.data; else return null;\n"+
                "\t\t    }\n" +
                "\n" +
                "\t\t    this.getUserCredentials = function(userId) {\n" +
                "\t\t        //log('UserEng.getUserCredentials ' + userId);\n"+
                "\t\t        var res = Bratazo.call({'c': 'user_eng', 'f': 'getUserCredentials', 'userId': userId});\n"+
                "\t\t        if (res.status == 'success') return res.data; else return null;\n"+
                "\t\t    }\n" +
                "\n" +
                "            return this;\n" +
                "        }\n\n"+
                "\t\tfunction ExpEng() {\n" +
                "  \t\t    this.getUserExpGroups = function(userId) {\n" +
                "\t\t        //log('UserEng.getUserExpGroups ' + userId);\n"+
                "\t\t        var res = Bratazo.call({'c': 'exp_eng', 'f': 'getUserExpGroups', 'userId': userId});\n"+
                "\t\t        if (res.status == 'success') return res.data; else return null;\n"+
                "\t\t    }\n" +
                "\t\t\tthis.getUserExpGroup = function(userId, expId) {\n"+
                "\t\t\t\t//log('UserEng.getUserExpGroups ' + userId);\n"+
                "\t\t\t\tvar res = Bratazo.call({'c': 'exp_eng', 'f': 'getUserExpGroup', 'userId': userId, 'expId': expId });\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n"+
                "\t\t\t}\n"+
                "\t\t    this.searchUserExpGroup = function(query) {\n" +
                "\t\t        var res = Bratazo.call({'c': 'exp_eng', 'f': 'searchUserExpGroup', 'query': query });\n"+
                "\t\t        if (res.status == 'success') return res.data; else return null;\n"+
                "\t\t    }\n" +
                "\n" +
                "\t\t}\n\n" +
                "        function CauseEng() {\n" +
                "            this.getCause = function(causeId) {\n" +
                "                //log('CauseEng.getCause ' + causeId);\n"+
                "                var res = Bratazo.call({'c': 'cause_eng', 'f': 'getCause', 'causeId': causeId});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n"+
                "\t\t\tthis.searchCause = function(query) {\n" +
                "\t\t\t\t//log('CauseEng.searchCause ' + query);\n"+
                "\t\t\t\tvar res = Bratazo.call({'c': 'cause_eng', 'f': 'searchCause', 'query': query});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n"+
                "\t\t\t}\n"+
                "            this.getCauses = function() {\n" +
                "                //log('CauseEng.getCauses ');\n"+
                "                var res = Bratazo.call({'c': 'cause_eng', 'f': 'getCauses'});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n" +
                "\t\t\treturn this;\n" +
                "\t\t}\t\n" +
                "\n" +
                "        function GameEng() {\n" +
                "            this.getGame = function(gameId) {\n" +
                "                //log('GameEng.getGame ' + gameId);\n"+
                "                var res = Bratazo.call({'c': 'game_eng', 'f': 'getGame', 'gameId': gameId});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n" +
                "\t\t\treturn this;\n" +
                "\t\t}\t\n" +
                "\n" +
                "\t    function SystemEng() {\n" +
                "\t        this.getSdkVersion = function() {\n" +
                "\t            var res = Bratazo.call({'c': 'system_eng', 'f': 'getSdkVersion'});\n" +
                "\t            if (res.status == 'success') return res.data; else return null;\n" +
                "\t        }\n" +
                "\t        this.getUnityVersion = function() {\n" +
                "\t            var res = Bratazo.call({'c': 'system_eng', 'f': 'getUnityVersion'});\n" +
                "\t            if (res.status == 'success') return res.data; else return null;\n" +
                "\t        }\n" +
                "\t        this.getApplicationVersion = function() {\n" +
                "\t            var res = Bratazo.call({'c': 'system_eng', 'f': 'getApplicationVersion'});\n" +
                "\t            if (res.status == 'success') return res.data; else return null;\n" +
                "\t        }\n" +
                "\t        this.getApplicationPlatform = function() {\n" +
                "\t            var res = Bratazo.call({'c': 'system_eng', 'f': 'getApplicationPlatform'});\n" +
                "\t            if (res.status == 'success') return res.data; else return null;\n" +
                "\t        }\n" +
                "\t\t\tthis.sendEvent = function(evt) {\n" +
                "\t\t\t\tvar res = Bratazo.call({'c': 'system_eng', 'f': 'sendEvent', 'evt':evt});\n"+
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "\t\t\t}\n" +
                "\n" +
                "   \t\t    this.rlog = function(msg) {\n" +
                "\t\t        var res = Bratazo.call({'c': 'system_eng', 'f': 'rlog', 'msg':msg});\n"+
                "\t\t        if (res.status == 'success') return res.data; else return null;\n"+
                "\t\t    }\n" +
                "\t        return this;\n"+
                "\t    }\n" +
                "\n" +
                "\t\tfunction Database() {\n" +
                "            this.user_eng = new UserEng();\n" +
                "            this.cause_eng = new CauseEng();\n" +
                "            this.game_eng = new GameEng();\n" +
                "\t\t\tthis.exp_eng = new ExpEng();\n" +
                "\t\t\tthis.system_eng = new SystemEng();\n" +
                "\n" +
                "            this.getObject = function(key) {\n" +
                "                var res = Bratazo.call({'c': 'database', 'f': 'getObject', 'key': key});\n" +
                "\t\t\t\tif (res.status == 'success') return res.data; else return null;\n" +
                "            }\n" +
                "\n" +
                "\t\t\treturn this;\n" +
                "        }\n" +
                "\t    var database = new Database();\n" +
                "\n" +
                "        var user_eng = database.user_eng;\n" +
                "        var cause_eng = database.cause_eng;\n" +
                "        var game_eng = database.game_eng;\n" +
                "\t\tvar exp_eng = database.exp_eng;\n" +
                "\t    var system_eng = database.system_eng;\n" +
                "        //log('Created native-based engines.');\n" +
                "\t    //log({ 'location': 'preamble1', 'what': 'Database and *_eng ready' });\n" +
                "\t\t//log('SDK Version ' + system_eng.getSdkVersion());\n" +
                "\t\t//log('Unity Version ' + system_eng.getUnityVersion());\n" +
                "\t\t//log('App Version ' + system_eng.getApplicationVersion());\n" +
                "\t\t//log('App Platform ' + system_eng.getApplicationPlatform());\n" +
                "\t"
                );

            }

        /// <summary>
        /// Script-visible Bratazo object. Jurassic's PopulateFunctions exposes the methods marked
        /// JSFunction. call converts the script's argument to plain C# dictionaries and lists, runs
        /// callNativeFunction and converts the reply back into a script object.
        /// </summary>
        class BratazoJsSupport : ObjectInstance {
            JsRunner jsRunner ;

            /// <summary>
            /// jsRunner is first read by call, which scripts can only reach after this constructor
            /// returns.
            /// </summary>
            public BratazoJsSupport(ScriptEngine engine, JsRunner jsr) : base(engine) {
                PopulateFunctions() ;
                jsRunner = jsr ;
                }

            /// <summary>
            /// Recursively converts a script value into C# data. Only objects whose runtime type is
            /// exactly ObjectInstance become Dictionary&lt;string, object&gt;, keyed by each
            /// property key's string form. Only exact ArrayInstance values become
            /// List&lt;object&gt;. Everything else, including strings, numbers, booleans and other
            /// ObjectInstance subclasses, is returned unchanged. For example, {c:'user_eng',
            /// f:'getUser', userId:'u1'} becomes a dictionary with those three string entries.
            /// </summary>
            object jurassicToCs(object obj) {
                object r = null ;
                if (obj.GetType() == typeof(Jurassic.Library.ObjectInstance)) {
                    r = new Dictionary<string, object>() ;
                    var properties = (obj as Jurassic.Library.ObjectInstance).Properties;
                    foreach (var entry in properties)
                        (r as Dictionary<string, object>) [entry.Key.ToString()] = jurassicToCs(entry.Value);
                    }
                else if (obj.GetType() == typeof(Jurassic.Library.ArrayInstance)) {
                    r = new List<object>() ;
                    foreach (var elem in (obj as Jurassic.Library.ArrayInstance).ElementValues) {
                        (r as List<object>).Add(jurassicToCs(elem)) ;
                        }
                    }
                else
                    r = obj ;
                return r ;
                }

            /// <summary>
            /// Recursively converts native results into script values. Null stays null. Only the
            /// exact Dictionary&lt;string, object&gt; type becomes a new script object, with each
            /// value converted. A List of any element type becomes a script array filled in list
            /// order. Int64 and UInt32 are narrowed to int, and other values such as strings, ints,
            /// doubles and booleans are returned as they are.
            /// </summary>
            object csToJurassic(object obj) {
                if (obj == null)
                    return null ;
                object r = null ;
                if (obj.GetType() == typeof(Dictionary<string, object>)) {
                    r = this.Engine.Object.Construct() ;
                    var keyCollection = (obj as Dictionary<string, object>).Keys;
                    foreach (var key in keyCollection)
                        (r as ObjectInstance)[key] = csToJurassic((obj as Dictionary<string, object>)[key]) ;
                    }
                else if (obj.GetType().IsGenericType &&
                         obj.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
                    r = this.Engine.Array.Construct(new object[0]) ;
                    foreach (object o in obj as System.Collections.IEnumerable) {
                        (r as ArrayInstance).Push(csToJurassic(o)) ;
                        }
                    }
                else if (obj.GetType() == typeof(System.Int64)) {
                    // The cast runs in C#'s default unchecked context, so values outside the int
                    // range wrap instead of throwing: 3000000000 as Int64 becomes -1294967296.
                    r = (int) ((System.Int64) obj);
                    }
                else if (obj.GetType() == typeof(System.UInt32)) {
                    // Likewise, a UInt32 above int.MaxValue wraps; for example, 4294967295 becomes
                    // -1.
                    r = (int) ((System.UInt32) obj);
                    }
                else
                    r = obj ;
                return r ;
                }

            /// <summary>
            /// Entry point for every script call of Bratazo.call. A null argument returns null, and
            /// dispatch happens only when the converted argument is a dictionary.
            /// callNativeFunction always returns a dictionary, which converts to a script object
            /// with status and, where set, data or reason.
            /// </summary>
            [JSFunction(Name="call")]
            public ObjectInstance call(ObjectInstance obj) {
                if (obj == null) return null ;

                object iparams = jurassicToCs(obj);
                object oparams = null ;
                if (iparams.GetType() == typeof(Dictionary<string, object>)) {
                    oparams = jsRunner.callNativeFunction(iparams as Dictionary<string, object>) ;
                    }

                object r = csToJurassic(oparams) ;
                if (r.GetType() == typeof(ObjectInstance))
                    return (ObjectInstance) r ;
                else
                    return null ;
                }
            }


        public void loadRules(string rulesText) {
            int start = 0 ;
            Debug.Log("JsRunner.loadRules: Rules size " + rulesText.Length);
            while (start < rulesText.Length) {
                int end ;
                int cut = rulesText.IndexOf("/*CUT*/", start) ;
                if (cut >= 0) {
                    end = cut + 7 ;
                    }
                else {
                    end = rulesText.Length ;
                    }
                Debug.Log("JsRunner.loadRules: Fragment " + start + " - " + end );
                string fragment = rulesText.Substring(start, end - start) ;
                // The catch reports only the message, without stack or requestId, and also logs
                // through the prelude's log.
                string script =
                    "try {" + fragment + "} catch (exc) {" +
                    "    sendMessage({kind: 'jsException', where: 'loadRules', errorMessage: exc.message });" + 
                    "    log('Exception when loading rules: ' + exc.message);" +
                    "}" ;

                executeJs(script) ;
                start = end ;
                }

            // initFuncs runs once, after every piece, so it can use anything the pieces defined.
            // If no piece defined it, the call throws a ReferenceError, which the catch reports as
            // a jsException with where 'initFuncs'.
            string initFuncsScript = "log('Calling initFuncs');" +
                "try {" +
                "    initFuncs();" +
                "} catch (exc) {" +
                "    sendMessage({kind: 'jsException', where: 'initFuncs', errorMessage: exc.message });" + 
                "    log('Exception when loading rules: ' + exc.message);" +
                "}" ;

            executeJs(initFuncsScript) ;

            // Reached whatever happened above, since executeJs never lets script failures through.
            componentReady();
            }

        /// <summary>
        /// Native side of Bratazo.call. inputDict names a group in c and a function in f, plus that
        /// function's arguments. The reply carries status with data or reason. 'fail' covers
        /// missing c or f, unknown groups or functions, a failed sendEvent and rlog without
        /// AutoTest. 'error' covers null input and any exception, such as a missing argument key or
        /// an argument of the wrong type. The call is synchronous, so the script waits for the
        /// native method to return.
        /// </summary>
        public object callNativeFunction(Dictionary<string, object> inputDict) {
            Dictionary<string, object> outputDict = new Dictionary<string, object> ();
            try {
                if (inputDict != null) {
                    if (inputDict.ContainsKey("c") && inputDict.ContainsKey("f")) {
                        string cname = (string) inputDict ["c"];
                        string fname = (string) inputDict ["f"];
                        if (cname.Equals ("user_eng")) {
                            if (fname.Equals("getCurrentUser")) {
                                object res = BratazoEngine.instance.database.userEng.getCurrentUser() ;
                                Logger.debug("LocalServer: getCurrentUser() returned " + res);
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getCurrentUserStatus")) {
                                object res = BratazoEngine.instance.database.userEng.getCurrentUserStatus() ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUser")) {
                                // Arguments are cast directly. A userId that is absent, or that
                                // arrived as a number, throws, and the outer catch turns that into
                                // status 'error' with the exception text.
                                string userId = (string) inputDict ["userId"];
                                object res = BratazoEngine.instance.database.userEng.getUser(userId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserCollection")) {
                                string userId = (string) inputDict ["userId"];
                                string collId = (string) inputDict ["collId"];
                                object res = BratazoEngine.instance.database.userEng.getUserCollection(userId, collId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserAchievement")) {
                                string userId = (string) inputDict ["userId"];
                                object res = BratazoEngine.instance.database.userEng.getUserAchievement(userId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserFriends")) {
                                string userId = (string) inputDict ["userId"];
                                object res = BratazoEngine.instance.database.userEng.getUserFriends(userId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getSupports")) {
                                // query must have been a script object, which jurassicToCs
                                // delivers as Dictionary<string, object>; anything else fails the
                                // cast.
                                Dictionary<string, object> query = (Dictionary<string, object>) inputDict ["query"];
                                object res = BratazoEngine.instance.database.userEng.getSupports(query) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserSettings")) {
                                string userId = (string) inputDict ["userId"];
                                Dictionary<string, object> query = (Dictionary<string, object>) inputDict ["query"];
                                object res = BratazoEngine.instance.database.userEng.getUserSettings(userId, query) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserSetting")) {
                                string userId = (string) inputDict ["userId"];
                                string gameId = (string) inputDict ["gameId"];
                                string name = (string) inputDict ["name"];
                                object res = BratazoEngine.instance.database.userEng.getUserSetting(userId, gameId, name) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("setUserSetting")) {
                                string userId = (string) inputDict ["userId"];
                                string gameId = (string) inputDict ["gameId"];
                                string name = (string) inputDict ["name"];
                                // value passes through untyped, so any converted script value,
                                // including a nested dictionary or list, reaches setUserSetting as
                                // it is.
                                object value = inputDict ["value"];
                                object res = BratazoEngine.instance.database.userEng.setUserSetting(userId, gameId, name, value) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserExpGroups")) {
                                string userId = (string) inputDict ["userId"];
                                object res = BratazoEngine.instance.database.userEng.getUserExpGroups(userId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserCredentials")) {
                                string userId = (string) inputDict ["userId"];
                                object res = BratazoEngine.instance.database.userEng.getUserCredentials(userId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else {
                                outputDict ["status"] = "fail";
                                outputDict ["reason"] = "Method not found: " + fname;
                            }
                        } else if (cname.Equals("exp_eng")) {
                            // This group has no final else, so an unknown exp_eng function returns
                            // an empty dictionary. The script wrappers then see no 'success'
                            // status and return null.
                            if (fname.Equals("getUserExpGroups")) {
                                string userId = (string) inputDict ["userId"];
                                object res = BratazoEngine.instance.database.expEng.getUserExpGroups(userId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getUserExpGroup")) {
                                string userId = (string) inputDict ["userId"];
                                string expId = (string) inputDict ["expId"];
                                object res = BratazoEngine.instance.database.expEng.getUserExpGroup(userId, expId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("searchUserExpGroup")) {
                                Dictionary<string, object> query = (Dictionary<string, object>) inputDict ["query"];
                                object res = BratazoEngine.instance.database.expEng.searchUserExpGroup(query) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            }
                        } else if (cname.Equals("cause_eng")) {
                            if (fname.Equals("getCause")) {
                                string causeId = (string) inputDict ["causeId"];
                                object res = BratazoEngine.instance.database.causeEng.getCause(causeId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("searchCause")) {
                                Dictionary<string, object> query = (Dictionary<string, object>) inputDict ["query"];
                                object res = BratazoEngine.instance.database.causeEng.searchCause(query) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getCauses")) {
                                object res = BratazoEngine.instance.database.causeEng.getCauses() ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else {
                                outputDict ["status"] = "fail";
                                outputDict ["reason"] = "Method not found: " + fname;
                            }
                        } else if (cname.Equals("game_eng")) {
                            if (fname.Equals("getGame")) {
                                string gameId = (string) inputDict ["gameId"];
                                object res = BratazoEngine.instance.database.gameEng.getGame(gameId) ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else if (fname.Equals("getGames")) {
                                object res = BratazoEngine.instance.database.gameEng.getGames() ;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                            } else {
                                outputDict ["status"] = "fail";
                                outputDict ["reason"] = "Method not found: " + fname;
                            }
                        } else if (cname.Equals("database")) {
                            // Every f value in the database group goes to getObject; f is not
                            // checked.
                            object key = inputDict ["key"];
                            object res = BratazoEngine.instance.database.getObject(key) ;
                            outputDict ["status"] = "success";
                            outputDict ["data"] = res;
                        } else if (cname.Equals("system_eng")) {
                            if (fname.Equals("log")) {
                                object data = inputDict ["data"];
                                // The data is logged twice: as JSON through Debug.Log, and through
                                // Logger with priority INFO | PAIRING1. The reply carries status
                                // success and null data.
                                Debug.Log("JsRunner.callNativeFunction: log " + SeldeVik.MiniJSON.Json.Serialize(data));
                                Logger.debug(data, Logger.Priority.INFO | Logger.Priority.PAIRING1);
                                outputDict ["status"] = "success";
                                outputDict ["data"] = null;
                            } else if (fname.Equals("sendEvent")) {
                                Debug.Log("JsRunner.sendEvent");
                                object evtData = inputDict ["evt"];
                                try {
                                    Dictionary<string, object> evtDict = (Dictionary<string, object>) evtData;
                                    Debug.Log("JsRunner.sendEvent");
                                    // The event dictionary is rebuilt into a BratazoEvent by the
                                    // deserializer. dict is then set to the original dictionary,
                                    // so every key travels with the event, not only the mapped
                                    // fields. Because of the inner catch, a malformed event gives
                                    // status 'fail' with the exception text rather than 'error'.
                                    BratazoEvent evt = (BratazoEvent) Deserializer.instantiateFromData(typeof(BratazoEvent), evtDict);
                                    evt.dict = evtDict;
                                    BratazoEngine.instance.sendEvent(evt, null);
                                    outputDict ["status"] = "success";
                                    outputDict ["data"] = null;
                                } catch (Exception exc) {
                                    Debug.Log("JsRunner.sendEvent failed " + exc.ToString());
                                    outputDict ["status"] = "fail";
                                    outputDict ["reason"] = "Exception " + exc.ToString();
                                    }
                                
                            } else if (fname.Equals("getSdkVersion")) {
                                string res = BratazoVersion.version;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                                }
                            else if (fname.Equals("getUnityVersion")) {
                                string res = UnityEngine.Application.unityVersion;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                                }
                            else if (fname.Equals("getApplicationVersion")) {
                                string res = UnityEngine.Application.version;
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                                }
                            else if (fname.Equals("getApplicationPlatform")) {
                                string res = UnityEngine.Application.platform.ToString();
                                outputDict ["status"] = "success";
                                outputDict ["data"] = res;
                                }
                            else if (fname.Equals("rlog")) {
                                // rlog succeeds only when AutoTest.instance exists. No data key is
                                // set, so the script wrapper returns undefined on success.
                                string status;
                                string msg = (string) inputDict["msg"];
                                if (AutoTest.instance != null) {
                                    AutoTest.instance.sendLogMessage(msg);
                                    status = "success";
                                } else {
                                    status = "fail";
                                }
                                outputDict ["status"] = status;
                                }
                            else if (fname.Equals("executeAutotestCommand")) {
                                // Sets no status, so the reply is an empty object whether or not
                                // the command ran.
                                if (AutoTest.instance) {
                                    AutoTest.instance.executeServerCommand((Dictionary<string, object>)inputDict ["command"]);
                                    }
                                }
                            else {
                                outputDict ["status"] = "fail";
                                outputDict ["reason"] = "Method not found: " + fname;
                            }
                        } else {
                            outputDict ["status"] = "fail";
                            outputDict ["reason"] = "Class not found: " + cname ;
                            // Unknown groups are logged with the whole input serialised as JSON.
                            Logger.debug("JsRunner.callNativeFunction " + SeldeVik.MiniJSON.Json.Serialize(inputDict));
                            }
                    } else {
                        outputDict ["status"] = "fail";
                        outputDict ["reason"] = "Method not found";
                    }
                } else {
                    outputDict ["status"] = "error";
                    outputDict ["reason"] = "No input";
                }

            } catch (Exception exc) {
                // Catches exceptions from any branch, including failed casts and missing keys; the
                // reason is the full exception text.
                outputDict ["status"] = "error";
                outputDict ["reason"] = exc.ToString();
            }

            return outputDict;
            }

    }
}
