// Part of the server stand-ins: opens their HTTP listeners on 127.0.0.1.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servers
{
    static class Loopback
    {
        // Listens on the given port, or (0) on a free one, trying another when a different
        // process takes the free port first; gives the port listened on.
        internal static HttpListener Listen(int port, out int bound)
        {
            for (int attempt = 0; ; attempt++)
            {
                bound = port != 0 ? port : FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + bound + "/");
                try
                {
                    listener.Start();
                    return listener;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { listener.Close(); }
            }
        }

        // Listens as Listen does and answers each request on a background thread until the
        // listener is closed; gives the base URL "http://127.0.0.1:<port>/".
        internal static HttpListener Serve(int port, string name, Action<HttpListenerContext> answer, out string baseUrl)
        {
            HttpListener listener = Listen(port, out int bound);
            baseUrl = "http://127.0.0.1:" + bound + "/";
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        answer(listener.GetContext());
                    }
                    catch (Exception) // stopped, or the client went away mid-reply
                    {
                    }
                }
            }) { IsBackground = true, Name = name }.Start();
            return listener;
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
