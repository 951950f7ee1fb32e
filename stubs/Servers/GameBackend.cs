// Stand-in for the game backend: the *.php routes under InitHandler.backendAdress, answered from in-memory state on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace Servers
{
	// Every route the client calls, each answered in the shape its caller parses, from what earlier
	// requests sent: saves, scores and challenges. One background thread serves; the state is locked.
	public class GameBackend
	{
		// The client's hash salt (FB_ServerSyncState: Md5Sum(myUserID + save JSON + salt)).
		private const string HashSalt = "HASH_SALT_PLACEHOLDER";
		private const int TopScoresCount = 100;
		private const int TournamentOpponents = 7;

		// One player as the backend knows him.
		private class Account
		{
			public string FBID;
			public int DatabaseID;
			public string DeviceID;
			public string Save = "";                   // the last accepted JSON field, as sent
			public JsonObject Data = new JsonObject(); // the last accepted userData field
		}

		private readonly object myLock = new object();
		private readonly Dictionary<string, Account> myAccounts = new Dictionary<string, Account>();
		private readonly HashSet<string> myBanned = new HashSet<string>();
		private readonly List<JsonObject> myChallenges = new List<JsonObject>();
		private int myLastDatabaseID;
		private int myLastChallengeID;
		private HttpListener myListener;
		private Thread myThread;

		// "http://127.0.0.1:<port>/": what InitHandler.backendAdress is set to.
		public string BaseUrl { get; private set; }

		// The version info of Syncronize.php: needsUpdate 1/0; storeVersion and versionCode
		// (null = the gameVersion / versionCode the client sent, i.e. no newer store version).
		public bool NeedsUpdate { get; set; }
		public string StoreVersion { get; set; }
		public int? VersionCode { get; set; }

		// Server prefs sent with every Syncronize.php reply; the value's type gives the PopupIndex:
		// int 0, string 1, float/double 2.
		public Dictionary<string, object> Prefs { get; set; } = new Dictionary<string, object>
		{
			// Read as floats by TimeoutCoroutine (ServerPrefs.GetFloat unboxes a double).
			{ "TIMEOUT_TRY_1", 10f }, { "TIMEOUT_TRY_2", 15f }, { "TIMEOUT_TRY_3", 20f },
			{ "SEND_TIMEOUT_TRY_1", 10f }, { "SEND_TIMEOUT_TRY_2", 15f }, { "SEND_TIMEOUT_TRY_3", 20f },
		};

		// Starts listening; port 0 = GAME_BACKEND_PORT if set, else a free port.
		public static GameBackend Start(int port = 0)
		{
			if (port == 0)
			{
				int.TryParse(Environment.GetEnvironmentVariable("GAME_BACKEND_PORT"), out port); // unset: stays 0
			}
			GameBackend backend = new GameBackend();
			backend.Listen(port);
			return backend;
		}

		public void Stop()
		{
			myListener.Close();
			myThread.Join(2000);
		}

		// Marks a player banned: Syncronize.php then answers <Banned>true<Banned> (until ResetPlayerOnBan.php).
		public void Ban(string fbid)
		{
			lock (myLock)
			{
				myBanned.Add(fbid);
			}
		}

		#region listening

		private void Listen(int port)
		{
			myListener = Loopback.Listen(port, out int boundPort);
			BaseUrl = "http://127.0.0.1:" + boundPort + "/";
			myThread = new Thread(Serve) { IsBackground = true, Name = "GameBackend" };
			myThread.Start();
		}

		private void Serve()
		{
			while (true)
			{
				try
				{
					Handle(myListener.GetContext());
				}
				catch (Exception) when (!myListener.IsListening) // stopped
				{
					return;
				}
				catch (Exception) // the client went away mid-reply
				{
				}
			}
		}

		private void Handle(HttpListenerContext context)
		{
			// Query strings (?dummy=9) are ignored; a doubled slash is tolerated.
			string path = string.Join("/", context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));

			int status = 200;
			string text;
			try
			{
				NameValueCollection form = ReadForm(context.Request);
				lock (myLock)
				{
					text = Answer(path, form, context.Request.RemoteEndPoint.Address.ToString());
				}
				if (text == null)
				{
					status = 404;
					text = "No route " + path;
				}
			}
			catch (ArgumentException e) // a required field is missing
			{
				status = 400;
				text = e.Message;
			}
			catch (Exception e)
			{
				status = 500;
				text = e.ToString();
			}

			byte[] body = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		// WWWForm fields arrive form-urlencoded in the body.
		private static NameValueCollection ReadForm(HttpListenerRequest request)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				return HttpUtility.ParseQueryString(reader.ReadToEnd());
			}
		}

		#endregion

		#region routes

		private string Answer(string path, NameValueCollection form, string ip)
		{
			if (path.StartsWith("videos/") && path.Length > "videos/".Length)
			{
				// GUI_NBA_Watch_Video keeps any non-empty body as an .mp4: an MP4 file-type box, no media
				// (all characters below 0x80, so the UTF-8 body is exactly these bytes).
				return "\0\0\0\u0018ftypisom\0\0\u0002\0isommp41";
			}
			switch (path)
			{
				case "": return "OK"; // FB_LoginState: any error-free answer means online
				case "Syncronize.php": return Syncronize(form, ip);
				case "ResetPlayerOnBan.php": return ResetPlayerOnBan(form);
				case "GetPotwID.php": return PlayerOfTheWeek();
				case "TempDeleteUser.php": return myAccounts.Remove(form["FBID"] ?? "") ? "DELETED_USER" : "NO_SUCH_USER";
				case "BanCheck.php": return BanCheck(form);
				case "DeleteMixpanelPeople.php": return AnalyticsDeleteBatch(form);
				case "Challenge/GetCurrentChallenges.php": return CurrentChallenges(form);
				case "Challenge/GetOpponentData.php": return OpponentData(form);
				case "Challenge/GetActiveChallenges.php": return ActiveChallenges(form);
				case "Challenge/SendChallengeData.php": return StoreChallenges(form);
				case "TournamentMatchmaking.php": return Matchmaking(form);
				case "FriendsLeaderboard.php": return FriendsLeaderboard(form);
				case "TopScores.php": return TopScores();
				case "GetRank.php": return Rank(form);
				case "GetLotteryTickets.php": return LotteryTickets(form);
				case "CheckReceipt.php": return "Invalid_receipt"; // billing stays unpaid: never valid, never an error
				default: return null;
			}
		}

		// FB_ServerSyncState.RequestCheck splits on each marker with RemoveEmptyEntries and takes
		// piece [1], so "OK" comes first; LOAD_SUCCESS: takes everything after it, so it comes last.
		private string Syncronize(NameValueCollection form, string ip)
		{
			string fbid = Required(form, "FBID");
			string save = form["JSON"] ?? "";
			JsonObject data = ParseObject(form["userData"]);
			string device = Text(data["DEVICEID"]);

			StringBuilder reply = new StringBuilder("OK");
			reply.Append("<IpAdress>").Append(ip).Append("<IpAdress>");
			reply.Append("GETTING_SERVER_PREFS_INFO<JSON>").Append(VersionInfo(data)).Append("<JSON>")
				.Append(PrefsList()).Append("<JSON>");
			reply.Append("<Banned>").Append(myBanned.Contains(fbid) ? "true" : "false").Append("<Banned>");

			Account account;
			if (!myAccounts.TryGetValue(fbid, out account))
			{
				account = new Account { FBID = fbid, DatabaseID = ++myLastDatabaseID, DeviceID = device, Save = save, Data = data };
				myAccounts.Add(fbid, account);
				// Without FACEBOOK_ACCOUNT_CREATED the client names the player "Guest" + DatabaseID.
				bool facebook = Int(ParseObject(save)["PlayerIsFacebook"]) == 1;
				reply.Append("REGISTERED_NEW_USER:").Append(facebook ? "FACEBOOK_ACCOUNT_CREATED" : "")
					.Append("<DatabaseID>").Append(account.DatabaseID).Append("<DatabaseID>");
			}
			else if (account.DeviceID != device && Int(data["switchDevice"]) != 1)
			{
				reply.Append("SESSION_ALREADY_ACTIVE");
			}
			else
			{
				if (account.DeviceID != device)
				{
					account.DeviceID = device;
					reply.Append("SWITCHED_DEVICE");
				}
				// latestHash is the hash of the copy the client last saved or loaded: if that is the
				// stored copy the upload is newer, else the stored copy wins.
				if (string.Equals(Text(data["latestHash"]), Hash(fbid, account.Save), StringComparison.OrdinalIgnoreCase))
				{
					account.Save = save;
					account.Data = data;
					reply.Append("SAVED_SUCCESS:");
				}
				else
				{
					reply.Append("<DatabaseID>").Append(account.DatabaseID).Append("<DatabaseID>LOAD_SUCCESS:").Append(account.Save);
				}
			}
			return reply.ToString();
		}

		// Piece [1] of the <JSON> split: the client reads storeVersion (string), needsUpdate, versionCode.
		private string VersionInfo(JsonObject data)
		{
			JsonObject info = new JsonObject
			{
				["storeVersion"] = StoreVersion ?? Text(data["gameVersion"]),
				["needsUpdate"] = NeedsUpdate ? 1 : 0,
				["versionCode"] = VersionCode ?? Int(data["versionCode"]),
			};
			return info.ToJsonString();
		}

		// Piece [2]: [{"list":[{Key, PopupIndex, Int, String, Float}]}] (FB_ServerSyncState.SaveServerPrefs).
		private string PrefsList()
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<string, object> pref in Prefs)
			{
				int index = pref.Value is string ? 1 : pref.Value is float || pref.Value is double || pref.Value is decimal ? 2 : 0;
				list.Add(new JsonObject
				{
					["Key"] = pref.Key,
					["PopupIndex"] = index,
					["Int"] = index == 0 ? Convert.ToInt32(pref.Value, CultureInfo.InvariantCulture) : 0,
					["String"] = index == 1 ? (string)pref.Value : "",
					["Float"] = index == 2 ? Convert.ToSingle(pref.Value, CultureInfo.InvariantCulture) : 0f,
				});
			}
			return new JsonArray(new JsonObject { ["list"] = list }).ToJsonString();
		}

		// PlayerResetRoot: a reply containing RESETED_SERVER_DATA: means the reset save was taken.
		private string ResetPlayerOnBan(NameValueCollection form)
		{
			string fbid = Required(form, "FBID");
			if (!myAccounts.TryGetValue(fbid, out Account account))
			{
				return "NO_SUCH_USER";
			}
			account.Save = form["JSON"] ?? "";
			myBanned.Remove(fbid);
			return "RESETED_SERVER_DATA:";
		}

		// FacebookOrganizer.GetPotw splits on "POTWIDSTART:" and "POTWIDEND": [1] is the id.
		// The player of the week: the most total winnings.
		private string PlayerOfTheWeek()
		{
			Account best = Ranked().FirstOrDefault();
			return "POTWIDSTART:" + (best == null ? "" : best.FBID) + "POTWIDEND";
		}

		// BanBla: one batch of accounts in DatabaseID order; <OFFSET> is where the next batch starts.
		private string BanCheck(NameValueCollection form)
		{
			int offset = ParseInt(form["offset"]);
			int count = ParseInt(form["count"]);
			List<Account> batch = myAccounts.Values.OrderBy(a => a.DatabaseID).Skip(offset).Take(count).ToList();
			List<Account> withSave = batch.Where(a => ParseNode(a.Save) is JsonObject).ToList();
			int banned = withSave.Count(a => myBanned.Contains(a.FBID));
			JsonArray nullIds = new JsonArray(batch.Except(withSave).Select(a => (JsonNode)a.FBID).ToArray());
			return "OK<COUNT>" + banned + "<COUNT><UNBAN>" + (withSave.Count - banned) + "<UNBAN><OFFSET>" + (offset + count)
				+ "<OFFSET><NULLCOUNT>" + nullIds.Count + "<NULLCOUNT><IDS>" + nullIds.ToJsonString() + "<IDS>";
		}

		// DeleteAllMixpanelPeople: one batch of players in DatabaseID order as the analytics
		// service's delete updates (the tool posts them on as they are); "0" past the last player.
		private string AnalyticsDeleteBatch(NameValueCollection form)
		{
			int offset = ParseInt(form["offset"]);
			if (offset >= myAccounts.Count)
			{
				return "0";
			}
			return new JsonArray(myAccounts.Values.OrderBy(a => a.DatabaseID).Skip(offset).Take(ParseInt(form["count"]))
				.Select(a => (JsonNode)new JsonObject { ["$distinct_id"] = a.FBID, ["$delete"] = "" }).ToArray()).ToJsonString();
		}

		#endregion

		#region challenges

		// ChallengeCenterScreen: "<JSON>{currentChallenges, completedChallenges}<JSON>" split with
		// RemoveEmptyEntries (text first), then "<TIMESTAMP>n<TIMESTAMP>".
		private string CurrentChallenges(NameValueCollection form)
		{
			string fbid = form["FBID"] ?? "";
			List<JsonObject> mine = myChallenges.Where(c => Text(c["senderID"]) == fbid || Text(c["reciverID"]) == fbid).ToList();
			JsonObject lists = new JsonObject
			{
				["currentChallenges"] = new JsonArray(mine.Where(IsActive).Select(c => c.DeepClone()).ToArray()),
				["completedChallenges"] = new JsonArray(mine.Where(c => !IsActive(c)).Select(c => c.DeepClone()).ToArray()),
			};
			return "OK<JSON>" + lists.ToJsonString() + "<JSON><TIMESTAMP>" + Now() + "<TIMESTAMP>";
		}

		// SelectFriendToChallengePopup: "<JSON>[receiver id per active challenge sent]<JSON>".
		private string ActiveChallenges(NameValueCollection form)
		{
			string sender = form["senderID"] ?? "";
			JsonArray ids = new JsonArray(myChallenges.Where(c => IsActive(c) && Text(c["senderID"]) == sender)
				.Select(c => (JsonNode)Text(c["reciverID"])).ToArray());
			return "OK<JSON>" + ids.ToJsonString() + "<JSON>";
		}

		// SendChallengesController: ChallengeData rows are new challenges (active), RecivedData rows
		// finish a challenge (completed; merged by id). Any error-free reply takes the sent rows off the client's queues.
		private string StoreChallenges(NameValueCollection form)
		{
			List<JsonObject> sent = Objects(form["ChallengeData"]).ToList();
			List<JsonObject> finished = Objects(form["RecivedData"]).ToList();
			sent.ForEach(row => StoreChallenge(row, false));
			finished.ForEach(row => StoreChallenge(row, true));
			return "OK:" + (sent.Count + finished.Count);
		}

		private void StoreChallenge(JsonObject row, bool completed)
		{
			string id = Text(row["id"]);
			id = id != "" ? id : (++myLastChallengeID).ToString(CultureInfo.InvariantCulture);
			JsonObject challenge = myChallenges.FirstOrDefault(c => Text(c["id"]) == id);
			if (challenge == null)
			{
				challenge = new JsonObject { ["serverTimeStamp"] = Now().ToString(CultureInfo.InvariantCulture) };
				myChallenges.Add(challenge);
			}
			foreach (KeyValuePair<string, JsonNode> field in row)
			{
				challenge[field.Key] = field.Value?.DeepClone();
			}
			// The client casts these to string and the data parts to dictionaries.
			challenge["id"] = id;
			foreach (string key in new[] { "senderID", "reciverID", "winner", "CompletedState", "serverTimeStamp" })
			{
				challenge[key] = Text(challenge[key]);
			}
			if (Text(challenge["CompletedState"]) == "")
			{
				challenge["CompletedState"] = "0";
			}
			foreach (string key in new[] { "senderData", "reciverData" })
			{
				challenge[key] = challenge[key] as JsonObject ?? new JsonObject();
			}
			challenge["challengeState"] = completed ? "1" : "0";
		}

		private static bool IsActive(JsonObject challenge) => Text(challenge["challengeState"]) == "0";

		// ChallengeFriendButton / ChallengeSetup: the save after "<FOUND_PLAYER>" (split with None).
		private string OpponentData(NameValueCollection form)
		{
			return myAccounts.TryGetValue(form["FBID"] ?? "", out Account account)
				? "<FOUND_PLAYER>" + Profile(account).ToJsonString() : "NO_PLAYER_FOUND";
		}

		#endregion

		#region matchmaking and leaderboards

		// SearchTournament: "USERS_FOUND:" + a JSON list of 7 JSON strings, each another player's
		// save; the 7 closest to USERAVG in PlayerAverage. Fewer than 7 fill no bracket: other text.
		private string Matchmaking(NameValueCollection form)
		{
			string fbid = form["FBID"] ?? "";
			int average = ParseInt(form["USERAVG"]);
			List<JsonObject> opponents = myAccounts.Values.Where(a => a.FBID != fbid).Select(Profile)
				.OrderBy(p => Math.Abs(Num(p["PlayerAverage"]) - average)).ThenBy(p => Random.Shared.Next())
				.Take(TournamentOpponents).ToList();
			if (opponents.Count < TournamentOpponents)
			{
				return "NOT_ENOUGH_USERS";
			}
			return "USERS_FOUND:" + new JsonArray(opponents.Select(p => (JsonNode)p.ToJsonString()).ToArray()).ToJsonString();
		}

		// LeaderboardScreen: "HIGHSCORE_FOUND:" + a JSON list of JSON strings, the friends' saves,
		// best first by PlayerHighscore (TARGETBOOL "True") or TotalWinnings; the client adds itself.
		private string FriendsLeaderboard(NameValueCollection form)
		{
			string fbid = form["FBID"] ?? "";
			string scoreKey = form["TARGETBOOL"] == "False" ? "TotalWinnings" : "PlayerHighscore";
			HashSet<string> friends = new HashSet<string>(ParseArray(form["FRIENDS"]).Select(Text));
			List<JsonObject> rows = myAccounts.Values.Where(a => a.FBID != fbid && friends.Contains(a.FBID)).Select(Profile)
				.OrderByDescending(p => Num(p[scoreKey])).ToList();
			return "HIGHSCORE_FOUND:" + new JsonArray(rows.Select(p => (JsonNode)p.ToJsonString()).ToArray()).ToJsonString();
		}

		// LeaderboardScreen: a bare JSON list of {name, score, databaseID, FBID, level}, best first by
		// total winnings (the global board shows winnings: myShowScore = false).
		private string TopScores() =>
			new JsonArray(Ranked().Take(TopScoresCount).Select(a => (JsonNode)ScoreRow(a, "FBID", a.FBID)).ToArray()).ToJsonString();

		// The player's own row with its rank, when TopScores did not hold it: [{name, score, databaseID, rank, level}].
		private string Rank(NameValueCollection form)
		{
			List<Account> ranked = Ranked();
			int index = ranked.FindIndex(a => a.DatabaseID.ToString(CultureInfo.InvariantCulture) == form["databaseID"]);
			JsonArray rows = new JsonArray();
			if (index >= 0)
			{
				rows.Add(ScoreRow(ranked[index], "rank", (index + 1).ToString(CultureInfo.InvariantCulture)));
			}
			return rows.ToJsonString();
		}

		// {name, score, databaseID, level} plus one more field (FBID or rank); LeaderboardScreen
		// reads each with ToString() and int.Parse(score).
		private static JsonObject ScoreRow(Account account, string key, string value)
		{
			JsonObject profile = Profile(account);
			return new JsonObject
			{
				["name"] = Text(profile["PlayerName"]),
				["score"] = Int(profile["TotalWinnings"]).ToString(CultureInfo.InvariantCulture),
				["databaseID"] = account.DatabaseID.ToString(CultureInfo.InvariantCulture),
				["level"] = Int(profile["PlayerRank"]).ToString(CultureInfo.InvariantCulture),
				[key] = value,
			};
		}

		// Accounts by total winnings, best first (ties: first registered first).
		private List<Account> Ranked() =>
			myAccounts.Values.OrderByDescending(a => Num(Profile(a)["TotalWinnings"])).ThenBy(a => a.DatabaseID).ToList();

		// A player's data as other clients read it: the stored save, with the keys that the readers
		// require (SearchTournament, LeaderboardScreen, FacebookOrganizer.LoadUserData) filled from
		// the account and the last userData when the save lacks them.
		private static JsonObject Profile(Account account)
		{
			JsonObject profile = ParseObject(account.Save);
			profile.TryAdd("PlayerID", account.FBID);
			profile.TryAdd("PlayerName", "Guest" + account.DatabaseID);
			profile.TryAdd("PlayerIsFacebook", 0);
			profile.TryAdd("PlayerRank", Int(account.Data["USERLEVEL"]));
			profile.TryAdd("PlayerRankNameIndex", 0);
			profile.TryAdd("PlayerAverage", Int(account.Data["USERAVG"]));
			profile.TryAdd("PlayerHighscore", Int(account.Data["USERHIGHSCORE"]));
			profile.TryAdd("TotalWinnings", Int(account.Data["USERWINNINGS"]));
			profile.TryAdd("LatestWinnings", Int(account.Data["LATESTWINNINGS"]));
			profile.TryAdd("NrOfTournamentsWon", 0);
			profile.TryAdd("PlayerCoins", 0);
			return profile;
		}

		#endregion

		#region lottery

		// LotteryManager.ConvertToList: the whole body is Base64 of a JSON list of NrTickets tiers,
		// 1-20 (GetTicketType: up to 15 coins, 16-18 scratcher, 19 free spin, 20 ball).
		private static string LotteryTickets(NameValueCollection form)
		{
			int count = Math.Clamp(ParseInt(form["NrTickets"]), 0, 1000);
			JsonArray tiers = new JsonArray();
			for (int i = 0; i < count; i++)
			{
				tiers.Add(Random.Shared.Next(1, 21));
			}
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(tiers.ToJsonString()));
		}

		#endregion

		#region helpers

		private static string Hash(string fbid, string save) =>
			Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(fbid + save + HashSalt)));

		private static string Required(NameValueCollection form, string name) =>
			string.IsNullOrEmpty(form[name]) ? throw new ArgumentException("Missing field " + name) : form[name];

		private static int Now() => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		private static JsonNode ParseNode(string json)
		{
			try
			{
				return string.IsNullOrEmpty(json) ? null : JsonNode.Parse(json);
			}
			catch (JsonException) // not JSON
			{
				return null;
			}
		}

		private static JsonObject ParseObject(string json) => ParseNode(json) as JsonObject ?? new JsonObject();
		private static JsonArray ParseArray(string json) => ParseNode(json) as JsonArray ?? new JsonArray();
		private static IEnumerable<JsonObject> Objects(string json) => ParseArray(json).OfType<JsonObject>();

		// A JSON value as text: strings as they are, anything else as JSON, null as "".
		private static string Text(JsonNode node) =>
			node == null ? "" : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();

		// A JSON value as a number: numbers, numeric strings and true; anything else 0.
		private static double Num(JsonNode node)
		{
			switch (node == null ? JsonValueKind.Null : node.GetValueKind())
			{
				case JsonValueKind.Number: return ParseNumber(node.ToJsonString());
				case JsonValueKind.String: return ParseNumber(node.GetValue<string>());
				case JsonValueKind.True: return 1;
				default: return 0;
			}
		}

		private static double ParseNumber(string text) =>
			double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0;

		private static int Int(JsonNode node) => (int)Num(node);
		private static int ParseInt(string text) => (int)ParseNumber(text);

		#endregion
	}
}
