// Stand-in for the Facebook picture host: any GET on 127.0.0.1 answers a small PNG (images are not decoded: a loaded picture is a blank texture).
using System;
using System.Net;
using System.Threading;

namespace Servers
{
	// Profile pictures for the Graph stand-in's picture URLs (FacebookSettings.pictureBaseUrl) and
	// for the fixed picture host the code names (WWW.hostRedirects). Every request is counted.
	public class PictureHost
	{
		// A 1x1 PNG.
		private static readonly byte[] Picture = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

		private HttpListener myListener;
		private int myRequests;

		// "http://127.0.0.1:<port>/".
		public string BaseUrl { get; private set; }
		public int Requests { get { return myRequests; } }

		// Starts listening on the given port (0 = a free port).
		public static PictureHost Start(int port = 0)
		{
			PictureHost host = new PictureHost();
			host.myListener = Loopback.Serve(port, "PictureHost", host.Answer, out string baseUrl);
			host.BaseUrl = baseUrl;
			return host;
		}

		public void Stop()
		{
			myListener.Close();
		}

		private void Answer(HttpListenerContext context)
		{
			Interlocked.Increment(ref myRequests);
			context.Response.ContentType = "image/png";
			context.Response.ContentLength64 = Picture.Length;
			context.Response.OutputStream.Write(Picture, 0, Picture.Length);
			context.Response.Close();
		}
	}
}
