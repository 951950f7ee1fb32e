// Stand-in for the messaging SDK backend: its REST routes and content package, answered from in-memory state on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
    /// <summary>
    /// Every JSON reply is HTTP 200 with {status:"success", data} or {status:"fail", reason} (the client
    /// turns any HTTP error into "networkError"); unknown routes get 404. Requests are handled one at a
    /// time on a background thread. Paths may carry doubled slashes. The rules file of the content
    /// package is served at BaseUrl + "/assets/" + PackageId + "/assets/rules".
    /// </summary>
    public class SdkBackend
    {
        public const string ExpId = "bratazoMode";           // the one experiment: its id and its name
        const string GroupPrefix = "bratazoMode:";            // egId = prefix + egName

        class Identity { public string Type, Authority, Id, Secret, UserId; }
        class User
        {
            public string Id, Name, GameId, ExpGroup;         // ExpGroup: egName set by POST /exp/user, else BratazoMode
            public Dictionary<string, Dictionary<string, JsonNode>> Settings = new Dictionary<string, Dictionary<string, JsonNode>>(); // gameId -> name -> value
            public Dictionary<string, long> Support = new Dictionary<string, long>(); // gameId + "\n" + causeId -> kp
        }

        readonly object gate = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, Identity> identities = new Dictionary<string, Identity>(); // auth identity -> record
        readonly Dictionary<string, JsonObject> causes = new Dictionary<string, JsonObject>();
        readonly List<JsonObject> events = new List<JsonObject>();
        readonly List<JsonObject> logs = new List<JsonObject>();
        HttpListener listener;
        string rulesScript;
        string bratazoMode = "visible";

        public string BaseUrl { get; private set; }
        public int Port { get; private set; }

        /// <summary>The JS rules text, served as the content package's file "assets/rules" (404 while null).</summary>
        public string RulesScript { get { lock (gate) return rulesScript; } set { lock (gate) rulesScript = value; } }

        /// <summary>The "bratazoMode" group of every user that has no group of its own ("visible", "disabled", …).</summary>
        public string BratazoMode { get { lock (gate) return bratazoMode; } set { lock (gate) bratazoMode = value; } }

        /// <summary>Events posted to /ke/api/event, oldest first (a copy).</summary>
        public List<JsonObject> Events { get { lock (gate) return new List<JsonObject>(events); } }

        /// <summary>Bodies posted to /system/log, oldest first (a copy).</summary>
        public List<JsonObject> Logs { get { lock (gate) return new List<JsonObject>(logs); } }

        public List<string> UserIds { get { lock (gate) return users.Keys.ToList(); } }

        /// <summary>Answers a posted event with the events of the reply (none while null); called on the server thread.</summary>
        public Func<JsonObject, JsonArray> EventReplies { get; set; }

        public static SdkBackend Start(int port = 0)
        {
            if (port == 0 && int.TryParse(Environment.GetEnvironmentVariable("SDK_BACKEND_PORT"), out int envPort)) port = envPort;
            SdkBackend b = new SdkBackend();
            b.listener = Loopback.Listen(port, out int p);
            b.Port = p;
            b.BaseUrl = "http://127.0.0.1:" + p;
            Thread t = new Thread(b.Loop) { IsBackground = true, Name = "SdkBackend" };
            t.Start();
            return b;
        }

        public void Stop()
        {
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        /// <summary>Adds or replaces a cause that users may support.</summary>
        public void SetCause(string causeId, string name, string image)
        {
            lock (gate) causes[causeId] = new JsonObject { ["causeId"] = causeId, ["name"] = name, ["image"] = image };
        }

        /// <summary>Makes the user support the cause in the game with the given points (the user's kp is the sum over these).</summary>
        public void SetSupport(string userId, string gameId, string causeId, long kp)
        {
            lock (gate) users[userId].Support[gameId + "\n" + causeId] = kp;
        }

        static string PackageIdOf(string text)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text ?? ""));
            return "rules-" + Convert.ToHexString(hash, 0, 6).ToLowerInvariant();
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                try { Handle(ctx); }
                catch (Exception e)
                {
                    Console.WriteLine("SdkBackend: " + ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + ": " + e);
                    try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
                }
            }
        }

        static void Send(HttpListenerContext ctx, int code, string type, byte[] body)
        {
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        void Handle(HttpListenerContext ctx)
        {
            string raw = ctx.Request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string[] seg = (q < 0 ? raw : raw.Substring(0, q)).Split('/', StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, string> query = new Dictionary<string, string>();
            if (q >= 0)
                foreach (string pair in raw.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    query[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            string body;
            using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
            JsonObject input = body.Trim().Length > 0 ? JsonNode.Parse(body) as JsonObject : null;
            bool post = ctx.Request.HttpMethod == "POST" || ctx.Request.HttpMethod == "PUT";
            string path = string.Join("/", seg);

            lock (gate)
            {
                if (!post && seg.Length >= 2 && seg[0] == "assets")
                {
                    string file = string.Join("/", seg.Skip(1));
                    if (rulesScript != null && file == PackageIdOf(rulesScript) + "/assets/rules")
                        Send(ctx, 200, "application/javascript; charset=utf-8", Encoding.UTF8.GetBytes(rulesScript));
                    else
                        Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("no such asset"));
                    return;
                }
                JsonObject reply = Route(post, seg, path, query, input ?? new JsonObject(), ctx.Request);
                if (reply == null)
                {
                    Send(ctx, 404, "application/json", Encoding.UTF8.GetBytes("{\"status\":\"fail\",\"reason\":\"notFound\"}"));
                    return;
                }
                Send(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToJsonString()));
            }
        }

        static JsonObject Ok(JsonNode data) { return new JsonObject { ["status"] = "success", ["data"] = data }; }
        static JsonObject Fail(string reason, JsonNode data = null)
        {
            JsonObject o = new JsonObject { ["status"] = "fail", ["reason"] = reason };
            if (data != null) o["data"] = data;
            return o;
        }

        static string Str(JsonObject o, string key)
        {
            return o[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;
        }

        static bool Truthy(JsonNode n)
        {
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out bool b)) return b;
                if (v.TryGetValue(out double d)) return d != 0;
                if (v.TryGetValue(out string s)) return s != "" && s != "0";
            }
            return n != null;
        }

        static string AuthKey(string type, string authority, string identity)
        {
            return type == "external" ? "*EXT*" + authority + "/" + identity : identity;
        }

        /// <summary>The user named by the Basic Authorization header; null and a reason when there is none.</summary>
        User Authenticate(HttpListenerRequest req, out string reason)
        {
            reason = "notAuthenticated";
            string h = req.Headers["Authorization"];
            if (h == null || !h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6).Trim())); }
            catch (FormatException) { return null; }
            int colon = pair.IndexOf(':');
            reason = "invalidCredentials";
            if (colon < 0 || !identities.TryGetValue(pair.Substring(0, colon), out Identity id) || id.Secret != pair.Substring(colon + 1)) return null;
            return users[id.UserId];
        }

        /// <summary>Reads {type:"external", authority, identity, secret} or {type:"emailPwd", email, password}.</summary>
        static Identity ReadCredentials(JsonObject c)
        {
            if (c == null) return null;
            string type = Str(c, "type");
            if (type == "external") return new Identity { Type = type, Authority = Str(c, "authority"), Id = Str(c, "identity"), Secret = Str(c, "secret") };
            if (type == "emailPwd") return new Identity { Type = type, Id = Str(c, "email"), Secret = Str(c, "password") };
            return null;
        }

        void AddIdentity(Identity id, User u)
        {
            id.UserId = u.Id;
            identities[AuthKey(id.Type, id.Authority, id.Id)] = id;
        }

        IEnumerable<(string gameId, string causeId, long kp)> SupportOf(User u, string gameId)
        {
            foreach (var kv in u.Support)
            {
                string[] gc = kv.Key.Split('\n');
                if (string.IsNullOrEmpty(gameId) || gc[0] == gameId) yield return (gc[0], gc[1], kv.Value);
            }
        }

        JsonArray SupportRows(User u, string gameId, bool dbRows)
        {
            JsonArray a = new JsonArray();
            foreach (var s in SupportOf(u, gameId))
            {
                JsonObject row = new JsonObject { ["userId"] = u.Id, ["causeId"] = s.causeId, ["gameId"] = s.gameId, ["kp"] = s.kp };
                if (dbRows) { row["_key"] = u.Id + "/support/" + s.gameId + "/" + s.causeId; row["_type"] = "UserSupport"; }
                a.Add(row);
            }
            return a;
        }

        JsonObject UserJson(User u)
        {
            JsonArray creds = new JsonArray();
            foreach (Identity id in identities.Values.Where(i => i.UserId == u.Id))
                creds.Add(id.Type == "external" ? new JsonObject { ["type"] = id.Type, ["authority"] = id.Authority, ["identity"] = id.Id } : new JsonObject { ["type"] = id.Type, ["identity"] = id.Id });
            var support = SupportOf(u, null).ToList();
            JsonArray games = new JsonArray();
            foreach (string g in new[] { u.GameId }.Concat(support.Select(s => s.gameId)).Where(g => g != null).Distinct()) games.Add(g);
            JsonArray causeIds = new JsonArray();
            foreach (string c in support.Select(s => s.causeId).Distinct()) causeIds.Add(c);
            return new JsonObject
            {
                ["userId"] = u.Id, ["userName"] = u.Name, ["kp"] = support.Sum(s => s.kp),
                ["games"] = games, ["friends"] = new JsonArray(), ["causes"] = causeIds, ["credentials"] = creds
            };
        }

        string GroupOf(User u) { return u.ExpGroup ?? bratazoMode; }

        JsonObject Route(bool post, string[] seg, string path, Dictionary<string, string> query, JsonObject input, HttpListenerRequest req)
        {
            string reason;
            User me;
            User byId = seg.Length >= 3 && users.TryGetValue(seg[2], out User found) ? found : null;

            if (post && path == "user/user")
            {
                Identity id = ReadCredentials(input["credentials"] as JsonObject);
                if (id == null || string.IsNullOrEmpty(id.Id) || id.Secret == null) return Fail("invalidCredentials");
                if (identities.ContainsKey(AuthKey(id.Type, id.Authority, id.Id))) return Fail("userExists");
                User u = new User { Id = Guid.NewGuid().ToString("N"), Name = Str(input, "userName"), GameId = Str(input, "gameId") };
                if (input["settings"] is JsonObject s && u.GameId != null)
                    u.Settings[u.GameId] = s.ToDictionary(kv => kv.Key, kv => kv.Value?.DeepClone());
                users[u.Id] = u;
                AddIdentity(id, u);
                return Ok(u.Id);
            }
            if (!post && path == "user/user/me")
            {
                me = Authenticate(req, out reason);
                return me == null ? Fail(reason) : Ok(UserJson(me));
            }
            if (post && path == "user/user/me")
            {
                me = Authenticate(req, out reason);
                if (me == null) return Fail(reason);
                if (Str(input, "userName") != null) me.Name = Str(input, "userName");
                return Ok(UserJson(me));
            }
            if (post && path == "user/user/me/identity")
            {
                me = Authenticate(req, out reason);
                if (me == null) return Fail(reason);
                Identity id = ReadCredentials(input);
                if (id == null || id.Secret == null) return Fail("invalidCredentials");
                if (id.Type == "external" && string.IsNullOrEmpty(id.Id)) id.Id = id.Secret; // no id given: the token stands for the account
                if (string.IsNullOrEmpty(id.Id)) return Fail("invalidCredentials");
                identities.TryGetValue(AuthKey(id.Type, id.Authority, id.Id), out Identity known);
                if (id.Type == "emailPwd" && Truthy(input["existing"]))
                {
                    // log this device into the account that owns the address
                    if (known == null) return Fail("unknownUser");
                    if (known.Secret != id.Secret) return Fail("invalidCredentials");
                    return Ok(UserJson(users[known.UserId]));
                }
                if (id.Type == "emailPwd" && known != null && known.UserId != me.Id) return Fail("emailInUse");
                AddIdentity(id, me); // a new identity, a new secret, or an external account moved to this user
                return Ok(UserJson(me));
            }
            if (!post && path == "user/user/kps")
            {
                string uid = query.GetValueOrDefault("userId");
                if (uid == null || !users.TryGetValue(uid, out User u)) return Fail("unknownUser");
                return Ok(SupportRows(u, query.GetValueOrDefault("gameId"), false));
            }
            if (seg.Length == 4 && seg[0] == "user" && seg[1] == "user" && seg[3] == "settings")
            {
                if (byId == null) return Fail("unknownUser");
                if (!post)
                {
                    JsonArray rows = new JsonArray();
                    if (byId.Settings.TryGetValue(query.GetValueOrDefault("gameId") ?? "", out var game))
                        foreach (var kv in game) rows.Add(new JsonObject { ["name"] = kv.Key, ["value"] = kv.Value?.DeepClone() });
                    return Ok(rows);
                }
                if (input["settings"] is JsonArray list)
                    foreach (JsonObject s in list.OfType<JsonObject>())
                    {
                        string g = Str(s, "gameId") ?? "", n = Str(s, "name");
                        if (n == null) continue;
                        if (!byId.Settings.ContainsKey(g)) byId.Settings[g] = new Dictionary<string, JsonNode>();
                        byId.Settings[g][n] = s["value"]?.DeepClone();
                    }
                return Ok(null);
            }
            if (!post && seg.Length == 4 && seg[0] == "user" && seg[1] == "user" && seg[3] == "support")
                return byId == null ? Fail("unknownUser") : Ok(SupportRows(byId, query.GetValueOrDefault("gameId"), false));
            if (!post && seg.Length == 3 && seg[0] == "cause" && seg[1] == "cause")
                return causes.TryGetValue(seg[2], out JsonObject cause) ? Ok(cause.DeepClone()) : Fail("unknownCause");
            if (!post && seg.Length == 3 && seg[0] == "exp" && seg[1] == "user")
            {
                if (byId == null) return Fail("unknownUser", new JsonArray()); // the client reads data before status
                return Ok(new JsonArray(new JsonObject { ["expId"] = ExpId, ["expName"] = ExpId, ["egId"] = GroupPrefix + GroupOf(byId), ["egName"] = GroupOf(byId) }));
            }
            if (post && path == "exp/user")
            {
                string uid = Str(input, "userId"), egId = Str(input, "egId");
                if (uid == null || !users.TryGetValue(uid, out User u)) return Fail("unknownUser");
                if (Str(input, "expId") != ExpId || egId == null || !egId.StartsWith(GroupPrefix)) return Fail("unknownExperiment");
                u.ExpGroup = egId.Substring(GroupPrefix.Length);
                return Ok(null);
            }
            if (!post && seg.Length == 4 && seg[0] == "user" && seg[1] == "user" && seg[3] == "db")
            {
                if (byId == null) return Fail("unknownUser");
                string gameId = req.Headers["X-BratazoClientId"] ?? byId.GameId;
                JsonObject userRow = UserJson(byId);
                userRow.Remove("credentials");
                userRow["_key"] = byId.Id;
                userRow["_type"] = "User";
                JsonArray rows = new JsonArray(userRow);
                foreach (var g in byId.Settings)
                    foreach (var kv in g.Value)
                        rows.Add(new JsonObject
                        {
                            ["_key"] = byId.Id + "/setting/" + g.Key + "/" + kv.Key, ["_type"] = "UserSetting",
                            ["userId"] = byId.Id, ["gameId"] = g.Key, ["name"] = kv.Key, ["value"] = kv.Value?.DeepClone()
                        });
                foreach (JsonNode s in SupportRows(byId, null, true).ToList()) rows.Add(s.DeepClone());
                foreach (string c in SupportOf(byId, null).Select(s => s.causeId).Distinct())
                    if (causes.TryGetValue(c, out JsonObject cause))
                    {
                        JsonObject row = (JsonObject)cause.DeepClone();
                        row["_key"] = c;
                        row["_type"] = "Cause";
                        rows.Add(row);
                    }
                string egId = GroupPrefix + GroupOf(byId);
                rows.Add(new JsonObject { ["_key"] = byId.Id + "/exp/" + ExpId, ["_type"] = "UserExpGroup", ["userId"] = byId.Id, ["gameId"] = gameId, ["expId"] = ExpId, ["egId"] = egId });
                rows.Add(new JsonObject { ["_key"] = ExpId, ["_type"] = "Experiment", ["expName"] = ExpId });
                rows.Add(new JsonObject { ["_key"] = egId, ["_type"] = "ExpGroup", ["egName"] = GroupOf(byId) });
                return Ok(rows);
            }
            if (!post && path == "content/getScheduleForApp")
            {
                JsonObject package = new JsonObject { ["packageId"] = PackageIdOf(rulesScript) };
                return Ok(new JsonObject { ["content"] = new JsonObject { ["bratazoAssets"] = new JsonArray(package) } });
            }
            if (post && path == "ke/api/event")
            {
                me = Authenticate(req, out reason);
                if (me == null) return Fail(reason);
                events.Add(input);
                return Ok(new JsonObject { ["events"] = EventReplies?.Invoke(input) ?? new JsonArray() });
            }
            if (post && path == "system/log")
            {
                logs.Add(input);
                return Ok(null);
            }
            return null;
        }
    }
}
