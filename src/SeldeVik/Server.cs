/*
 * Sends JSON requests to the Bratazo server and returns the replies as dictionaries. The Get, Post
 * and Put overloads each start DoCall as a coroutine on the engine's embedding script, so their
 * callbacks run on later frames. DoCall adds the client and device ids to any body, builds Basic
 * auth and id headers, and tries up to three times with a ten-second wait each. It then applies
 * any "dbdiff" operations to the engine database before the callback gets the parsed reply or a
 * network-failure dictionary. GetRaw fetches an absolute URL and hands back the raw WWW object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using SeldeVik;

namespace SeldeVik
{
	public class Server {
		public String server;
		
		private bool intentionalFailure;

		public String httpUserAgentString;

		/// <summary>
		/// Read once when the Server is built, then sent in every request header and request body.
		/// </summary>
		public String deviceId = SystemInfo.deviceUniqueIdentifier;

		public Server()
		{
			Logger.debug ("*********Prefetching socket policy***********");
			// Fetches the socket policy from the engine's server on port 843 before any request is
			// made.
			Security.PrefetchSocketPolicy(BratazoEngine.instance.BratazoServer, 843);
		}

		/// <summary>
		/// Flips the flag and points the server field at one of two hosts; returns the new flag
		/// value.
		/// </summary>
		public bool toggleIntentionalFailure()
		{
			this.intentionalFailure = !this.intentionalFailure;
			
			if (this.intentionalFailure)
			{
				server = "https://dev.sdkhostxxx.example";
			}
			else
			{
				server = "https://dev.sdkhost.example";
			}

			return this.intentionalFailure;
		}


		/// <summary>
		/// With no credentials given, it falls back to the user manager's stored ones; a null
		/// result means no Authorization header. For example, identity "a" and secret "b" give
		/// "a:b", encoded as "Basic YTpi".
		/// </summary>
		private String getAuth(Credentials creds)
		{
			if (creds==null)
			{
				creds = BratazoEngine.instance.userManager.getCred();
			}

			if (creds != null)
			{
				string identity = string.Empty;
				if (creds.type == "external")
				{
					// External credentials are sent as the marker, then authority and identity
					// joined by a slash.
					identity = "*EXT*" + creds.authority + "/" + creds.identity;
				}
				else
				{
					identity = creds.identity;
				}
				string authToken = identity + ":" + creds.secret;
				Logger.debug ("getAuth: " + identity);
				string encodedAuth = Convert.ToBase64String(Encoding.UTF8.GetBytes(authToken));
				return("Basic " + encodedAuth);
			}
			else
			{
				return(null);
			}

		}

		public void setUserAgent(String ua)
		{
			httpUserAgentString = ua;
		}

		public void Get(string url, Func<Dictionary<string, object>, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(DoCall("GET", null, url, null, cb));
		}

		public void Get(Credentials creds, string url, Func<Dictionary<string, object>, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(DoCall("GET", creds, url, null, cb));
		}

		public void Post(string url, Dictionary<string, object> data, Func<Dictionary<string, object>, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(DoCall("POST", null, url, data, cb));
		}

		public void Post(Credentials creds, string url, Dictionary<string, object> data, Func<Dictionary<string, object>, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(DoCall("POST", creds, url, data, cb));
		}

		public void Put(string url, Dictionary<string, object> data, Func<Dictionary<string, object>, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(DoCall("PUT", null ,url, data, cb));
		}

		public void Put(Credentials creds, string url, Dictionary<string, object> data, Func<Dictionary<string, object>, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(DoCall("PUT", creds, url, data, cb));
		}

		public IEnumerator DoCall(String method, Credentials creds, string url, Dictionary<string, object> data, Func<Dictionary<string, object>, object> cb)
		{
			string debugStr = "Server.DoCall " + method + " " + url + ": ";
			Logger.debug(debugStr);

			string URI = BratazoEngine.instance.BratazoServer + "/" + url;
			string responseText = null;
			String error = null;
			int status = -1;
			String clientId = BratazoEngine.instance.BratazoAppId;

			byte[] dataPayload = null;
			if ((method == "POST")||(method == "PUT"))
			{
				if (data!=null)
				{
					// Writes into the caller's own dictionary, so the two ids stay in it after the
					// call.
					data["clientId"] = BratazoEngine.instance.BratazoAppId;
					data["deviceId"] = deviceId;
					string jsonData = MiniJSON.Json.Serialize(data);
					Logger.debug(debugStr + jsonData);
					dataPayload = System.Text.Encoding.UTF8.GetBytes(jsonData);
				}
			}

			Logger.debug ("Server.DoCall: WWW");


			bool timedOut = false;
			int timeOut = 10;

			int retries = 3;
			// Up to three attempts. Only a completed request with no error breaks out early. A
			// timeout or an error leads straight to the next try, with no pause between tries.
			while (retries > 0)
			{
				Logger.debug ("Server.DoCall: Retries = " + retries);
				retries--;
				
				Dictionary<string, string> wwwHeaders = new Dictionary<string, string>();
				
				// Rebuilt on each attempt, so stored credentials are read again each time.
				string auth = getAuth(creds);
				Logger.debug ("Server.DoCall: auth " + (auth != null ? "present" : "none"));
				
				if (auth != null)
				{
					wwwHeaders.Add ("Authorization", auth);
				}
				
				if ((method == "POST")||(method == "PUT"))
				{
					wwwHeaders.Add("Content-Type", "application/json");
				}
				
				wwwHeaders.Add ("X-BratazoClientId", clientId);
				wwwHeaders.Add ("X-BratazoDeviceId", deviceId);
				wwwHeaders.Add ("X-SeldeVikVersion", BratazoVersion.version);
				wwwHeaders.Add ("X-SeldeVikShortVersion", BratazoVersion.shortVersion);
				
				WWW www = null;
				
				try
				{
					www = new WWW(URI, dataPayload, wwwHeaders);
				}
				catch (Exception exc)
				{
					// When the request can't be built, www stays null, the wait loop is skipped
					// and status keeps its last value (-1 on the first try).
					error = exc.ToString();
				}
				
				// Wait until request has been serviced and we have a response
				int waitCycles = 0;
				while (www != null && !www.isDone)
				{
					waitCycles++;
					// 10 * timeOut checks of 0.1 s each, so 100 checks, about ten seconds per
					// attempt.
					if (waitCycles > (10 * timeOut))
					{
						timedOut = true;
						break;
					}
					yield return new WaitForSeconds(.1f);
				}
				
				Logger.debug ("Waited " + waitCycles);
				
				if (www != null)
				{
					if (www.isDone)
					{
						if (www.error == null)
						{
							Logger.debug (debugStr + "Got: text: " + www.text);
							responseText = www.text;
							status = 200;
							break;
						}
						else
						{
							Logger.debug (debugStr + "Got: error: " + www.error);
							error = www.error;
							status = 400;
						}
					}
					else
					{
						Logger.debug (debugStr + "Got: error: " + www.error);
						error = www.error;
						status = 400;
					}
				}
			} // retries
			
			Dictionary<string, object> response;
			// Any final status other than 200, from errors, timeouts or failed construction,
			// becomes the same {"status":"fail","reason":"networkError"} reply.
			if (status != 200)
			{
				response = new Dictionary<string, object>();
				response.Add ("status", "fail");
				response.Add ("reason", "networkError");
			}
			else
			{
				// The reply body must be a JSON object, or this cast fails.
				response = (Dictionary<string, object>) MiniJSON.Json.Deserialize (responseText);
			}

			// Handle any database deltas
			if (response.ContainsKey("dbdiff"))
			{
				// Each entry must be a JSON object; they go to the database in the order received,
				// before the callback runs.
				List<object> dbdiff = (List<object>)(response["dbdiff"]);

				foreach (object o in dbdiff)
				{
					Dictionary<string, object> op = (Dictionary<string, object>)o;
					BratazoEngine.instance.database.updateOp(op);
				}
			}


			if (cb!=null)
			{
				cb(response);
			}
		}

		public void GetRaw(string url, Func<WWW, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(DoGetRaw(url, cb));
		}

		/// <summary>
		/// The URL is used as given, without the server prefix or headers, and the callback gets
		/// the WWW whether or not it holds an error.
		/// </summary>
		public IEnumerator DoGetRaw(string url, Func<WWW, object> cb)
		{
			Logger.debug ("Server.DoGetRaw: " + url);
			WWW www = new WWW(url);
			yield return www;
			Logger.debug ("Server.DoGetRaw " + url + ": Got: " + www.text);
			if (cb!=null)
			{
				cb(www);
			}
		}

	}
}
