/*
 * Wraps the backend's REST calls for causes, games, users, user settings, reward points, events,
 * log messages, content packages, schedules and news items. Each method builds a path, appending
 * ids and query parameters by plain string concatenation with no URL encoding, and hands it to the
 * engine's shared server object together with a lambda. When the response dictionary comes back,
 * the lambda usually wraps it in a KarmaDataResult and passes it to the optional callback. The
 * class holds no state of its own, so BratazoEngine.instance and its server must exist before any
 * method is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Jurassic;
using Jurassic.Library;

namespace SeldeVik
{
    public class DataManager
    {

        /// <summary>
        /// The result reaches the caller only through cb; a null cb is allowed, and the response is
        /// then dropped. Every lambda returns null only because the server callback type is a Func
        /// that must return an object.
        /// </summary>
        public void GetCauses(Func<KarmaDataResult<List<Cause>>, object> cb) {
            BratazoEngine.instance.server.Get("/cause/", (Dictionary<string, System.Object> response) => {
                KarmaDataResult<List<Cause>> result = new KarmaDataResult<List<Cause>>(response);
                if (cb != null) cb(result);
                return null;
            });

        }

        /// <summary>
        /// causeId goes into the path as is, so an id containing '/' or '?' changes the requested
        /// route.
        /// </summary>
        public void GetCause(string causeId, Func<KarmaDataResult<Cause>, object> cb) {
            BratazoEngine.instance.server.Get("/cause/cause/" + causeId, (Dictionary<string, System.Object> response) => {
                KarmaDataResult<Cause> result = new KarmaDataResult<Cause>(response);
                if (cb != null) cb(result);
                return null;
            });

        }

        /*
         * List of games for current app
         * Includes child games
         */
        public void GetGames(Func<KarmaDataResult<List<Game>>, object> cb) {
            BratazoEngine.instance.server.Get("/game", (Dictionary<string, System.Object> response) => {
                KarmaDataResult<List<Game>> result = new KarmaDataResult<List<Game>>(response);
                if (cb != null) cb(result);
                return null;
            });
        }

        public void GetUser(string userId, Func<KarmaDataResult<User>, object> cb) {
            BratazoEngine.instance.server.Get("/user/user/" + userId, (Dictionary<string, System.Object> response) => {
                if (cb != null) cb(new KarmaDataResult<User>(response));
                return null;
            }); 
        }

        /// <summary>
        /// Concatenating a null userId or gameId in C# yields an empty string, so the request is
        /// still sent, with an empty parameter.
        /// </summary>
        public void GetUserKpPerCause(string userId, string gameId, Func<KarmaDataResult<List<UserSupport>>, object> cb) {
            BratazoEngine.instance.server.Get("/user/user/kps?userId=" + userId+"&gameId="+gameId, (Dictionary<string, System.Object> response) => {
                if (cb != null) cb(new KarmaDataResult<List<UserSupport>>(response));
                return null;
            });
        }

        public void GetUserSupport(string userId, string gameId, Func<KarmaDataResult<List<UserSupport>>, object> cb) {
            BratazoEngine.instance.server.Get("/user/user/" + userId + "/support?gameId="+gameId, (Dictionary<string, System.Object> response) => {
                if (cb != null) cb(new KarmaDataResult<List<UserSupport>>(response));
                return null;
            });
        }

        /// <summary>
        /// Unlike the other getters, this parses the rows by hand instead of using KarmaDataResult.
        /// On success, data must be a list of rows with "name" and "value", which are flattened
        /// into one dictionary. For example, rows [{name:"sound", value:true}, {name:"lang",
        /// value:"en"}] become settings {sound:true, lang:"en"}. On any other status, cb gets a
        /// "fail" result that carries an empty settings dictionary, never null.
        /// </summary>
        public void GetUserSettings(string userId, string gameId, Func<KarmaDataResult<UserSettings>, object> cb) {
            BratazoEngine.instance.server.Get("/user/user/" + userId + "/settings?gameId=" + gameId, (Dictionary<string, System.Object> response) => {
				Logger.debug ("DataManager.GetUserSettings: GET returned");
				UserSettings settings = new UserSettings ();
				settings.settings = new Dictionary<string, object> ();

				// The static Equals compares "success" to the status by string value; a response
				// without a "status" key throws KeyNotFoundException before cb is called.
				if (System.String.Equals ("success", response ["status"])) {
					Logger.debug ("DataManager.GetUserSettings: GET succeeded " + response ["data"].GetType ());
					List<System.Object> jsonRows = (List<System.Object>)response ["data"];
					foreach (System.Object row in jsonRows) {
						Logger.debug("Object "+row+" "+row.GetType());
						Dictionary<string, object> setting = (Dictionary<string, System.Object>)row;
						Logger.debug("DataManager.GetUserSettings: "+setting["name"]+"="+setting["value"]);
						// Dictionary.Add throws ArgumentException if two rows share a name, which
						// aborts the lambda before cb runs.
						settings.settings.Add ((string)setting["name"], setting["value"]);
					}

					if (cb != null) cb (new KarmaDataResult<UserSettings> ("success", null, settings));
				} else {
					Logger.debug ("DataManager.GetUserSettings: GET failed. status = " + response ["status"]);
					if (cb != null)
						cb (new KarmaDataResult<UserSettings> ("fail", null, settings));
				}
                return null;
            });
        }

		/// <summary>
		/// Converts the flat name-to-value map into one row per setting, all tagged with the same
		/// gameId. For example, {"sound": true} with gameId "g1" is posted as {"settings":
		/// [{"gameId":"g1", "name":"sound", "value":true}]}. The response is logged on success
		/// and passed to cb.
		/// </summary>
		public void SetUserSettings(string userId, string gameId, Dictionary<string,object> settings, Func<KarmaDataResult<UserSettings>, object> cb) {


			List <Dictionary <string, System.Object>> rows = new List<Dictionary<string, object>> ();
			foreach (var key in settings.Keys) {
				rows.Add (new Dictionary <string, System.Object> {
					{"gameId", gameId},
					{"name" , key},
					{"value" , settings[key]}
				});
			}
			Dictionary<string, object> body =
				new Dictionary<string, object> {
					{
						"settings", rows
					}
				};
			BratazoEngine.instance.server.Post("/user/user/" + userId + "/settings", body, (Dictionary<string, System.Object> response) => {
				if (System.String.Equals ("success", response ["status"])) {
					Logger.debug ("DataManager.SetUserSettings: SET succeeded ");
				}
				if (cb != null) cb (new KarmaDataResult<UserSettings> (response));
				return null;
			});
		}

        /// <summary>
        /// Posts {"kp": kps} and reads the reply as a User result.
        /// </summary>
        public void GiveKarmaPoints(string userId, int kps, Func<KarmaDataResult<User>, object> cb) {
            Dictionary<string, System.Object> body = new Dictionary<string, System.Object>();
            body["kp"] = kps;
            BratazoEngine.instance.server.Post("/user/user/"+userId+"/kps", body, (Dictionary<string, System.Object> response) =>
            {
                if (cb != null) cb(new KarmaDataResult<User>(response));

                return null;
            });

        }

        /// <summary>
        /// On success, every event in the reply is stamped with origin "server" and the reply's
        /// requestId before cb sees it. The loop is guarded by the status check because result.data
        /// is read only after a success.
        /// </summary>
        public void sendEvent(Dictionary<string, System.Object> data, Func<KarmaDataResult<EventResult>, object> cb)
        {
            BratazoEngine.instance.server.Post("/ke/api/event", data, (Dictionary<string, System.Object> response) =>
              {
                  KarmaDataResult<EventResult> result = new KarmaDataResult<EventResult>(response);
                  if (result.status == "success")
                  {
                      foreach (var evt in result.data.events)
                      {
                          evt["origin"] = "server";
                          evt["requestId"] = result.requestId;
                      }
                  }
                  if (cb != null) cb(result);

                  return null;
              });
        }

        /// <summary>
        /// Fire-and-forget: the null callback means the response is ignored, and the post is made
        /// on the calling thread.
        /// </summary>
        public void sendLogMessage(string msg)
        {
            Dictionary<string, System.Object> body = new Dictionary<string, System.Object>();
            body["message"] = msg;
            BratazoEngine.instance.server.Post("/system/log", body, null);
        }

        /// <summary>
        /// A string argument binds to the string overload above, because it is the more specific
        /// match; any other object is wrapped under "data". Building and posting the body is
        /// deferred through executeOnMainThread, unlike the string overload.
        /// </summary>
        public void sendLogMessage(System.Object dict)
        {
            BratazoEngine.instance.executeOnMainThread(() =>
            {
                Dictionary<string, System.Object> body = new Dictionary<string, System.Object>();
                body["data"] = dict;

                BratazoEngine.instance.server.Post("/system/log", body, null);

            });
        }

        public void getPackage(string packageId, Func<KarmaDataResult<List<Package>>, object> cb)
        {
            BratazoEngine.instance.server.Get("/content/getPackage?packageId=" + packageId, (Dictionary<string, System.Object> response) =>
            {
                KarmaDataResult<List<Package>> result = new KarmaDataResult<List<Package>>(response);
                if (cb != null) cb(result);

                return null;
            });
        }

        /// <summary>
        /// Only appKey varies, taken from the engine's BratazoAppId; the other parameters are
        /// fixed in the format string.
        /// </summary>
        public void getSchedule(Func<KarmaDataResult<Schedule>, object> cb)
        {
            BratazoEngine.instance.server.Get(string.Format("/content/getScheduleForApp?deviceId=dsaf&appKey={0}&platform=iPad&language=en", BratazoEngine.instance.BratazoAppId), (Dictionary<string, System.Object> response) =>
            {
                KarmaDataResult<Schedule> result = new KarmaDataResult<Schedule>(response);
                if (cb != null) cb(result);
                return null;

            });
        }

        public void GetNewsItems(Func<KarmaDataResult<List<NewsItem>>, object> cb){
            BratazoEngine.instance.server.Get("/feed/item", (Dictionary<string, System.Object> response) => {
                KarmaDataResult<List<NewsItem>> result = new KarmaDataResult<List<NewsItem>>(response);
                if (cb != null) cb(result);
                return null;
            });
        }

        /// <summary>
        /// itemId is appended to the path unencoded, just as in GetCause.
        /// </summary>
        public void GetNewsItem(string itemId, Func<KarmaDataResult<NewsItem>, object> cb){
            BratazoEngine.instance.server.Get("/feed/item/"+itemId, (Dictionary<string, System.Object> response) => {
                KarmaDataResult<NewsItem> result = new KarmaDataResult<NewsItem>(response);
                if (cb != null) cb(result);
                return null;
            });
        }
    }
}
