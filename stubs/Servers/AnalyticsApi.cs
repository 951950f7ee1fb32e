// Stand-in for the analytics service's HTTP API: its profile route (engage/) on 127.0.0.1, which records the profiles deleted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace Servers
{
	// POST engage/ with data = Base64 of a JSON list of profile updates: each update with "$delete"
	// deletes the profile "$distinct_id". Answers "1", or "0" when data holds no such list.
	public class AnalyticsApi
	{
		private readonly List<string> myDeleted = new List<string>();
		private HttpListener myListener;

		// "http://127.0.0.1:<port>/": where the service's fixed host is pointed (WWW.hostRedirects).
		public string BaseUrl { get; private set; }

		// The ids of the deleted profiles, in the order the deletes came.
		public List<string> Deleted
		{
			get { lock (myDeleted) return myDeleted.ToList(); }
		}

		// Starts listening on the given port (0 = a free port).
		public static AnalyticsApi Start(int port = 0)
		{
			AnalyticsApi api = new AnalyticsApi();
			api.myListener = Loopback.Serve(port, "AnalyticsApi", api.Answer, out string baseUrl);
			api.BaseUrl = baseUrl;
			return api;
		}

		public void Stop()
		{
			myListener.Close();
		}

		private void Answer(HttpListenerContext context)
		{
			bool engage = context.Request.Url.AbsolutePath.Trim('/') == "engage";
			byte[] body = Encoding.UTF8.GetBytes(engage ? Engage(context.Request) : "No route");
			context.Response.StatusCode = engage ? 200 : 404;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		private string Engage(HttpListenerRequest request)
		{
			JsonArray updates;
			try
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					string data = HttpUtility.ParseQueryString(reader.ReadToEnd())["data"] ?? "";
					updates = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data))) as JsonArray;
				}
			}
			catch (Exception) // not Base64, or not JSON
			{
				updates = null;
			}
			if (updates == null)
			{
				return "0";
			}
			lock (myDeleted)
			{
				foreach (JsonObject update in updates.OfType<JsonObject>().Where(u => u.ContainsKey("$delete")))
				{
					myDeleted.Add(update["$distinct_id"]?.ToString() ?? "");
				}
			}
			return "1";
		}
	}
}
