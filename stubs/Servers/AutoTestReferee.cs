// Stand-in for the SDK's test referee: answers the discovery datagram and takes status posts, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
    /// <summary>
    /// The app sends a UTF-16 JSON datagram {kind:"appStarted", deviceId, port, …}; the referee answers
    /// with the ASCII JSON {"server":"http://127.0.0.1:&lt;http port&gt;"} and then takes the app's
    /// POST "//status" bodies on that HTTP port. The app's own port (for commands through its local
    /// server) is in the announcement.
    /// </summary>
    public class AutoTestReferee
    {
        readonly object gate = new object();
        readonly List<JsonObject> announcements = new List<JsonObject>();
        readonly List<JsonObject> statuses = new List<JsonObject>();
        UdpClient udp;
        HttpListener listener;
        volatile bool stopped;

        public int UdpPort { get; private set; }
        public string ServerUrl { get; private set; }

        /// <summary>The appStarted datagrams received, oldest first (a copy).</summary>
        public List<JsonObject> Announcements { get { lock (gate) return new List<JsonObject>(announcements); } }

        /// <summary>The status bodies posted, oldest first (a copy).</summary>
        public List<JsonObject> Statuses { get { lock (gate) return new List<JsonObject>(statuses); } }

        public static AutoTestReferee Start(int udpPort = 0)
        {
            if (udpPort == 0 && int.TryParse(Environment.GetEnvironmentVariable("AUTOTEST_PORT"), out int envPort)) udpPort = envPort;
            AutoTestReferee r = new AutoTestReferee();
            r.udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
            r.UdpPort = ((IPEndPoint)r.udp.Client.LocalEndPoint).Port;
            r.listener = Loopback.Listen(0, out int p);
            r.ServerUrl = "http://127.0.0.1:" + p;
            new Thread(r.UdpLoop) { IsBackground = true, Name = "AutoTestReferee.udp" }.Start();
            new Thread(r.HttpLoop) { IsBackground = true, Name = "AutoTestReferee.http" }.Start();
            return r;
        }

        public void Stop()
        {
            stopped = true;
            udp.Close();
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        void UdpLoop()
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try { data = udp.Receive(ref from); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (stopped) return; continue; }
                JsonObject msg;
                try { msg = JsonNode.Parse(Encoding.Unicode.GetString(data)) as JsonObject; }
                catch (JsonException) { continue; }
                if (msg == null || !(msg["kind"] is JsonValue k && k.TryGetValue(out string kind) && kind == "appStarted")) continue;
                lock (gate) announcements.Add(msg);
                byte[] reply = Encoding.ASCII.GetBytes(new JsonObject { ["server"] = ServerUrl }.ToJsonString());
                try { udp.Send(reply, reply.Length, from); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (stopped) return; }
            }
        }

        void HttpLoop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                string raw = ctx.Request.RawUrl ?? "/";
                string path = string.Join("/", raw.Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries));
                int code = 404;
                string body;
                using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
                if (ctx.Request.HttpMethod == "POST" && path == "status")
                {
                    JsonObject msg = null;
                    try { msg = JsonNode.Parse(body) as JsonObject; } catch (JsonException) { }
                    if (msg != null) { lock (gate) statuses.Add(msg); code = 200; }
                    else code = 400;
                }
                byte[] reply = Encoding.UTF8.GetBytes(code == 200 ? "{\"status\":\"success\"}" : "{\"status\":\"fail\"}");
                try
                {
                    ctx.Response.StatusCode = code;
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.ContentLength64 = reply.Length;
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException || e is InvalidOperationException) { }
            }
        }
    }
}
