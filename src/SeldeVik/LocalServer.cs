namespace SeldeVik
{
    using System;
    using System.Net;
    using System.Text;
    using UnityEngine;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Start can run only once per instance, because the listener thread is created in the
    /// constructor and a Thread object cannot be started twice; a new server on the same port needs
    /// a new HttpServer.
    /// </summary>
    internal class HttpServer : IDisposable
    {
        private HttpListener _listener;
        /// <summary>
        /// Accepts connections and feeds _queue; created here and started in Start.
        /// </summary>
        private readonly Thread _listenerThread;
        private readonly Thread[] _workers;
        /// <summary>
        /// _stop tells the accept thread and the workers to quit; _ready is manual-reset, so it
        /// stays set until a worker finds the queue empty and resets it.
        /// </summary>
        private readonly ManualResetEvent _stop, _ready;
        /// <summary>
        /// Shared between the ContextReady callback and all workers; every access happens under
        /// lock(_queue).
        /// </summary>
        private Queue<HttpListenerContext> _queue;

        public event Action<HttpListenerContext> ProcessRequest;

        /// <summary>
        /// maxThreads sets how many worker threads Start creates, e.g. 3 for LocalServer1; the
        /// constructor starts no threads.
        /// </summary>
        public HttpServer(int maxThreads)
        {
            this._workers = new Thread[maxThreads];
            this._queue = new Queue<HttpListenerContext>();
            this._stop = new ManualResetEvent(false);
            this._ready = new ManualResetEvent(false);
            this._listenerThread = new Thread(HandleRequests);
        }

        /// <summary>
        /// If _listener.Start throws, for example because the port is taken, the exception
        /// propagates before any thread has started. The instance can therefore be started again
        /// with another port, which LocalServer1's retry loop relies on.
        /// </summary>
        public void Start(int port)
        {
            Logger.debug("HttpServer.Start, port " + port);
            _listener = new HttpListener();
            _listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
            _listener.Prefixes.Add(String.Format("http://localhost:{0}/", port));
            _listener.Start();
            _listenerThread.Start();

            for (int i = 0; i < _workers.Length; i++)
            {
                _workers[i] = new Thread(Worker);
                _workers[i].Start();
            }
            Logger.debug("HttpServer.Start started");
        }

        public void Dispose() { Stop(); }

        /// <summary>
        /// _stop is set before the listener closes, so the accept thread's WaitAny returns index 0
        /// and the workers leave their loop. Join then waits for each thread, including a worker
        /// still inside Process.
        /// </summary>
        public void Stop()
        {
            Logger.debug("HttpServer.Stop");
            _stop.Set();
            _listener.Stop();
            _listener.Close();
            _listenerThread.Join();
            foreach (Thread worker in _workers)
                worker.Join();
            Logger.debug("HttpServer.Stop stopped");
        }

        /// <summary>
        /// Starts one asynchronous accept per pass, then blocks until either _stop or that accept
        /// completes. A completed accept loops round to start the next one, and index 0 (_stop)
        /// ends the thread.
        /// </summary>
        private void HandleRequests()
        {
            Logger.debug("HttpServer.HandleRequests: begin");
            while (_listener.IsListening)
            {
                var context = _listener.BeginGetContext(ContextReady, null);

                // WaitAny returns the lowest signalled index, so once _stop is set it wins even if
                // an accept has also just completed.
                if (0 == WaitHandle.WaitAny(new[] { _stop, context.AsyncWaitHandle }))
                    return;
            }
            Logger.debug("HttpServer.HandleRequests: end");
        }

        /// <summary>
        /// Runs as the asynchronous callback for BeginGetContext. EndGetContext and Enqueue happen
        /// under the queue lock, so a worker never sees _ready set before the context is queued.
        /// </summary>
        private void ContextReady(IAsyncResult ar)
        {
            Logger.debug("HttpServer.ContextReady");
            try
            {
                Logger.debug("HttpServer.ContextReady - before lock");
                lock (_queue)
                {
                    Logger.debug("HttpServer.ContextReady - inside lock");
                    var ctx = _listener.EndGetContext(ar);
                    Logger.debug("HttpServer.ContextReady - got context");
                    _queue.Enqueue(ctx);
                    _ready.Set();
                }
            }
            catch { return; }
        }

        /// <summary>
        /// One context is taken per wake-up. Because _ready is manual-reset, several workers may
        /// wake for a single context, and those that find the queue empty reset _ready and wait
        /// again.
        /// </summary>
        private void Worker()
        {
            WaitHandle[] wait = new[] { _ready, _stop };
            // Continues only while index 0 (_ready) wins. After Stop, a set _ready still wins, so
            // workers drain the queued contexts, reset _ready on an empty queue, and then see
            // index 1 and exit.
            while (0 == WaitHandle.WaitAny(wait))
            {
                HttpListenerContext context;
                lock (_queue)
                {
                    if (_queue.Count > 0)
                        context = _queue.Dequeue();
                    else
                    {
                        _ready.Reset();
                        continue;
                    }
                }
                Logger.debug("HttpServer.ContextReady - received from queue");

                // Exceptions from one request are logged at INFO so the worker thread keeps
                // serving.
                try { Process(context); }
                catch (Exception e) {
                    Logger.debug(e, Logger.Priority.INFO);
                }
            }
        }

        // Only this server's own pages (and callers that are no page) may call it: a request from
        // another origin is answered 403 and closed. ownOrigin is the server's own origin.
        internal static bool RefuseForeignOrigin(HttpListenerContext context, out string ownOrigin)
        {
            string origin = context.Request.Headers.Get("Origin");
            ownOrigin = context.Request.Url.GetLeftPart(UriPartial.Authority);
            if (origin == null || origin == ownOrigin)
                return false;
            context.Response.StatusCode = 403;
            context.Response.Close();
            return true;
        }

        /// <summary>
        /// Logs the URL, method and every request header, then handles the request by its method.
        /// The origin check runs first, so a foreign request gets only the 403 and no CORS headers.
        /// </summary>
        private void Process(HttpListenerContext context)
        {
            string info = "LocalServer.Process: URL " + context.Request.Url + "\n";
            info = info + "LocalServer.Process: Method " + context.Request.HttpMethod + "\n";
            foreach (var key in context.Request.Headers.AllKeys)
            {
                info = info + "LocalServer.Process " + key + " -> " + context.Request.Headers.Get(key) + "\n";
            }
            Logger.debug(info, Logger.Priority.INFO);

            // Read before the method dispatch; preflight uses only its presence, while POST echoes
            // its value.
            string crh = context.Request.Headers.Get("Access-Control-Request-Headers");
            string ownOrigin;
            if (RefuseForeignOrigin(context, out ownOrigin))
                return;
            if (context.Request.HttpMethod.Equals("OPTIONS"))
            {
                context.Response.AddHeader("Access-Control-Allow-Origin", ownOrigin);
                context.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
                // Preflight grants only Content-Type, whatever header list the browser asked for.
                if (crh!=null)
                    context.Response.AddHeader("Access-Control-Allow-Headers", "Content-Type");
                context.Response.AddHeader("Content-Type", "application/json");
                context.Response.ContentLength64 = 0;
                context.Response.StatusCode = 200;
                context.Response.OutputStream.Flush();
                context.Response.OutputStream.Close();
                context.Response.Close();
                Logger.debug("LocalServer: OPTIONS done");
                return;
            }
            // GET always returns the fixed "<html></html>" page, whatever the path.
            if (context.Request.HttpMethod.Equals("GET"))
            {
                context.Response.StatusCode = 200;
                string s = "<html></html>";
                byte[] buffer = Encoding.UTF8.GetBytes(s);
                context.Response.ContentLength64 = (long)buffer.Length;
                context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                context.Response.OutputStream.Flush();
                context.Response.OutputStream.Close();
                context.Response.Close();

                Logger.debug("LocalServer: GET done");
            }
            if (context.Request.HttpMethod.Equals("POST"))
            {
                try
                {
                    // ContentLength64 is -1 when the request gives no length, so count is not
                    // positive, inputDict stays null, and null is passed to callNativeFunction.
                    int count = (int)context.Request.ContentLength64;
                    Dictionary<string, System.Object> inputDict = null;
                    if (count > 0)
                    {
                        byte[] bytes = new byte[count];
                        int read = 0;
                        // Read may return fewer bytes than asked, so this loops until count bytes
                        // arrive or the stream ends; for count 300 it may read 200 and then 100.
                        // On an early end, the unread tail stays zero bytes.
                        while (read < count)
                        {
                            int n = context.Request.InputStream.Read(bytes, read, count - read);
                            if (n <= 0)
                                break;
                            read += n;
                        }
                        // The body is decoded with Encoding.Default while the response is encoded
                        // as UTF-8. A body whose JSON is not an object fails the cast and falls
                        // into the 500 branch.
                        string inputReqJsonString = Encoding.Default.GetString(bytes);
                        inputDict = (Dictionary<string, System.Object>)SeldeVik.MiniJSON.Json.Deserialize(inputReqJsonString);
                    }
                    System.Object result = BratazoEngine.instance.jsRunner.callNativeFunction(inputDict);
                    string resp = SeldeVik.MiniJSON.Json.Serialize(result);
                    context.Response.StatusCode = 200;
                    byte[] respData = Encoding.UTF8.GetBytes(resp);
                    context.Response.ContentLength64 = (long)respData.Length;
                    context.Response.AddHeader("Content-Length", string.Empty + respData.Length);
                    context.Response.AddHeader("Content-Type", "application/json");
                    // Unlike preflight, the POST response echoes the requested header list exactly
                    // as sent.
                    if (crh!=null)
                        context.Response.AddHeader("Access-Control-Allow-Headers", crh);
                    // Response headers and JSON body are gathered into one string and logged only
                    // after the response has been closed.
                    string aboutToBeSentOut = "LocalServer.Process: POST returns \n";
                    foreach (var key in context.Response.Headers.AllKeys)
                    {
                        aboutToBeSentOut = aboutToBeSentOut + "LocalServer.Process " + key + " -> " + context.Response.Headers.Get(key) + "\n";
                    }
                    aboutToBeSentOut = aboutToBeSentOut + resp;
                    context.Response.OutputStream.Write(respData, 0, respData.Length);
                    context.Response.OutputStream.Flush();
                    context.Response.OutputStream.Close();
                    context.Response.Close();
                    Logger.debug(aboutToBeSentOut, Logger.Priority.INFO);
                } catch (Exception e)
                {
                        // Any failure while parsing, calling the native function or writing ends
                        // in status 500 with no body.
                        Logger.debug("LocalServer: POST failed " + e, Logger.Priority.INFO);
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                }
            }
        }

    }

    /// <summary>
    /// Picks a random port from 8100 to 8399 (Next's upper bound is exclusive) and retries without
    /// limit until HttpServer.Start succeeds. It then marks the component ready. Retrying on the
    /// same HttpServer works because Start fails before any thread is started.
    /// </summary>
    public class LocalServer1 : EngineComponent
    {
        public int port;
        public bool isReady;
        private HttpServer httpServer = new HttpServer(3);
        public LocalServer1() : base("LocalServer")
        {
            System.Random random = new System.Random();
            bool started = false;
            while (!started)
            {
                this.port = random.Next(8100, 8400);
                try
                {
                    this.httpServer.Start(this.port);
                    Logger.debug("LocalServer: Listening on port " + this.port, Logger.Priority.INFO);
                    this.componentReady();
                    started = true;
                }
                catch (Exception exception)
                {
                }
            }
        }
        /// <summary>
        /// Builds a fresh HttpServer because the old one's threads cannot be started again, and
        /// keeps the same port rather than choosing a new one.
        /// </summary>
        public void restart()
        {
            this.httpServer.Stop();
            this.httpServer = new HttpServer(3);
            this.httpServer.Start(this.port);
        }
        public string status()
        {
            return "OK";
        }
    }


    /// <summary>
    /// Handles requests one at a time on a single background thread. start picks the first port;
    /// restart closes the listener, waits for the thread, and reopens on a new random port.
    /// isRestarting is set by restart and cleared by the new Listen thread, so a restart counts as
    /// finished only once that thread runs.
    /// </summary>
    public class LocalServer : EngineComponent
    {
        private Thread _serverThread;
        private HttpListener _listener;
        private object theLock = new object();
        public int port;
        private System.Random random;
        /// <summary>
        /// Makes readyCallback fire once, on the first Listen only; later restarts do not call it
        /// again.
        /// </summary>
        private bool firstTimeInit = true;
        private bool isInitialised;
        public bool isReady;
        private Action readyCallback;
        private MonoBehaviour embeddingScript;
        private GameObject myGameObject;
        public bool isRestarting;

        public LocalServer() : base("LocalServer")
        {
        }

        /// <summary>
        /// Records a port supplied from outside and marks the component ready without starting any
        /// listener here.
        /// </summary>
        public void setNativePortNumber(int p)
        {
            Logger.debug("LocalServer.setNativePortNumber " + p, Logger.Priority.INFO);
            this.port = p;
            this.componentReady();
        }

        /// <summary>
        /// Retries random ports from 8100 to 8399 until Initialize does not throw. setupListener is
        /// the step that fails on a busy port, and it runs before the thread is created, so only
        /// one server thread is ever started here.
        /// </summary>
        public void start(MonoBehaviour es, Action cb)
        {
            this.readyCallback = cb;
            this.embeddingScript = es;
            this.random = new System.Random();
            bool started = false;
            while (!started)
            {
                int candidatePort = this.random.Next(8100, 8400);
                try
                {
                    this.Initialize(candidatePort);
                    started = true;
                }
                catch (Exception exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs as a background thread so an open listener does not keep the process alive;
        /// isInitialised lets restart know there is a listener and thread to shut down.
        /// </summary>
        private void Initialize(int port)
        {
            this.port = port;
            Logger.debug("LocalServer.Listen: Creating new listener.", Logger.Priority.INFO);
            this.setupListener(port);
            this._serverThread = new Thread(new ThreadStart(this.Listen));
            this._serverThread.IsBackground = true;
            this._serverThread.Start();
            this.isInitialised = true;
        }

        private void setupListener(int port)
        {
            Logger.debug("LocalServer.Listen: Creating new listener.", Logger.Priority.INFO);
            this._listener = new HttpListener();
            string prefix = "http://127.0.0.1:"+port.ToString()+"/";
            string hostPrefix = "http://localhost:"+port.ToString()+"/";
            Logger.debug("LocalServer: Listening for " + prefix + " and " + hostPrefix + " Listener " + this._listener.GetHashCode(), Logger.Priority.INFO);
            this._listener.Prefixes.Add(prefix);
            this._listener.Prefixes.Add(hostPrefix);
            this._listener.Start();
        }

        /// <summary>
        /// Clears isReady first, and isRestarting makes concurrent calls return early. Closing the
        /// listener makes the blocked GetContext in Listen throw; because isRestarting is true,
        /// Listen aborts the listener and leaves its loop, so Join returns. If start has not run
        /// yet, nothing is restarted and isRestarting stays true, so later calls stop at the guard.
        /// </summary>
        public void restart()
        {
            this.isReady = false;
            if (this.isRestarting)
            {
                Logger.debug("LocalServer.restart; Already restarting", Logger.Priority.INFO);
                return;
            }
            this.isRestarting = true;
            if (this.isInitialised)
            {
                Logger.debug("LocalServer.restart: Closing running thread (you may see an exception) Existing listener " + this._listener.GetHashCode(), Logger.Priority.INFO);
                this._listener.Close();
                Logger.debug("LocalServer.restart: Closed listener. Waiting for join.", Logger.Priority.INFO);
                this._serverThread.Join();
                Logger.debug("LocalServer.restart: Creating new thread", Logger.Priority.INFO);
                this.random = new System.Random();
                bool started = false;
                while (!started)
                {
                    // The port is chosen again at random, so it usually differs from the previous
                    // one; the new number is pushed to the JS side below.
                    this.port = this.random.Next(8100, 8400);
                    try
                    {
                        this.setupListener(this.port);
                        started = true;
                    }
                    catch (Exception exception)
                    {
                    }
                }

                this._serverThread = new Thread(new ThreadStart(this.Listen));
                this._serverThread.IsBackground = true;
                this._serverThread.Start();
                Logger.debug("LocalServer.restart: Now listening on port " + this.port);
                // Runs a JS statement such as "var localPort = 8123;" so the page code learns the
                // new port before the component is marked ready again.
                string localPortHack = "var localPort = " + this.port + ";";
                BratazoEngine.instance.jsRunner.executeJs(localPortHack);
                this.componentReady();
            }
        }

        public void Stop()
        {
            this._serverThread.Abort();
            this._listener.Stop();
        }

        /// <summary>
        /// Runs on the server thread, so readyCallback is invoked from that thread rather than the
        /// caller of start. Clearing isRestarting here lets restart run again once this thread is
        /// up.
        /// </summary>
        private void Listen()
        {
            this.isRestarting = false;
            Logger.debug("LocalServer.Listen: Ready, entering loop. Listener " + this._listener.GetHashCode(), Logger.Priority.INFO);
            this.isReady = true;
            if ((this.readyCallback != null) && this.firstTimeInit)
            {
                this.firstTimeInit = false;
                this.readyCallback();
            }
            while (true)
            {
                      try
                      {
                          HttpListenerContext context = this._listener.GetContext();
                          this.Process(context);
                      }
                      catch (Exception exception)
                      {
                          // Logged with the REMOTE flag, but Logger.debug(string) forwards REMOTE
                          // messages only on the main thread, so from this thread they are only
                          // printed.
                          Logger.debug("LocalServer.Listen: Got exception " + exception + " Listener " + this._listener.GetHashCode(), Logger.Priority.INFO | Logger.Priority.REMOTE);
                          // A failure in a single request keeps the loop going. After Close,
                          // IsListening is false, and during a restart isRestarting is true;
                          // either case aborts the listener and ends the thread.
                          if (this._listener.IsListening && !this.isRestarting)
                              continue;
                          this._listener.Abort();
                          break;
                      }
            }
        }

        /// <summary>
        /// Same flow as HttpServer.Process except that POST goes through performRpcToString, which
        /// catches errors in the native call itself. A failing call therefore still returns 200
        /// with an error JSON body, and 500 is left for body-reading, parsing and writing failures.
        /// </summary>
        private void Process(HttpListenerContext context)
        {

              string info = "LocalServer.Process: URL " + context.Request.Url + "\n";
              info = info + "LocalServer.Process: Method " + context.Request.HttpMethod + "\n";
              foreach (string key in context.Request.Headers.AllKeys)
              {
                  info = info + "LocalServer.Process " + key + " -> " + context.Request.Headers.Get(key) + "\n";
              }
              Logger.debug(info, Logger.Priority.INFO);

              string crh = context.Request.Headers.Get("Access-Control-Request-Headers");
              string ownOrigin;
              if (HttpServer.RefuseForeignOrigin(context, out ownOrigin))
                  return;
              if (context.Request.HttpMethod.Equals("OPTIONS"))
              {
                  context.Response.AddHeader("Access-Control-Allow-Origin", ownOrigin);
                  context.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
                  if (crh != null)
                      context.Response.AddHeader("Access-Control-Allow-Headers", "Content-Type");
                  context.Response.AddHeader("Content-Type", "application/json");
                  context.Response.ContentLength64 = 0;
                  context.Response.StatusCode = 200;
                  context.Response.OutputStream.Flush();
                  context.Response.OutputStream.Close();
                  context.Response.Close();
                  Logger.debug("LocalServer: OPTIONS done");
                  return;
              }
              if (context.Request.HttpMethod.Equals("GET"))
              {
                  context.Response.StatusCode = 200;
                  string s = "<html></html>";
                  byte[] buffer = System.Text.Encoding.UTF8.GetBytes(s);
                  context.Response.ContentLength64 = (long)buffer.Length;
                  context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                  context.Response.OutputStream.Flush();
                  context.Response.OutputStream.Close();
                  context.Response.Close();

                  Logger.debug("LocalServer: GET done");
              }
              if (context.Request.HttpMethod.Equals("POST"))
              {
                  try
                  {
                      int count = (int)context.Request.ContentLength64;
                      Dictionary<string, System.Object> inputDict = null;
                      if (count > 0)
                      {
                          byte[] bytes = new byte[count];
                          int read = 0;
                          while (read < count)
                          {
                              int n = context.Request.InputStream.Read(bytes, read, count - read);
                              if (n <= 0)
                                  break;
                              read += n;
                          }
                          string inputReqJsonString = System.Text.Encoding.Default.GetString(bytes);
                          inputDict = (Dictionary<string, System.Object>)SeldeVik.MiniJSON.Json.Deserialize(inputReqJsonString);
                      }
                      string resp = this.performRpcToString(inputDict);
                      context.Response.StatusCode = 200;
                      byte[] respData = System.Text.Encoding.UTF8.GetBytes(resp);
                      context.Response.ContentLength64 = (long)respData.Length;
                      context.Response.AddHeader("Content-Length", string.Empty + respData.Length);
                      context.Response.AddHeader("Content-Type", "application/json");
                      if (crh!=null)
                          context.Response.AddHeader("Access-Control-Allow-Headers", crh);
                      string aboutToBeSentOut = "LocalServer.Process: POST returns \n";
                      foreach (var key in context.Response.Headers.AllKeys)
                      {
                          aboutToBeSentOut = aboutToBeSentOut + "LocalServer.Process " + key + " -> " + context.Response.Headers.Get(key) + "\n";
                      }
                      aboutToBeSentOut = aboutToBeSentOut + resp;
                      context.Response.OutputStream.Write(respData, 0, respData.Length);
                      context.Response.OutputStream.Flush();
                      context.Response.OutputStream.Close();
                      context.Response.Close();
                      Logger.debug(aboutToBeSentOut, Logger.Priority.INFO);
                  } catch (Exception e)
                  {
                          Logger.debug("LocalServer: POST failed " + e, Logger.Priority.INFO);
                          context.Response.StatusCode = 500;
                          context.Response.Close();
                  }
              }

    }

    /// <summary>
    /// Returns the JSON-serialized result of callNativeFunction. On an exception it returns a
    /// hand-built object whose msg field holds the exception's text.
    /// </summary>
    public string performRpcToString(Dictionary<string, System.Object> inputDict) {
      try {
        System.Object result = BratazoEngine.instance.jsRunner.callNativeFunction(inputDict);
        string resp = SeldeVik.MiniJSON.Json.Serialize(result);
        Debug.Log("LocalServer.performRpcToString returning " + resp);
        return resp;
      } catch (Exception e) {
        Debug.Log("LocalServer.performRpcToString. Got exception " + e);
        return " { \"msg\": \"" + e + " \"} ";
      }
    }

      /// <summary>
      /// Builds a one-line diagnostic from the thread's hash, liveness and state, the listener's
      /// hash and listening flag, the port and the restart flag. Port and flag are joined with no
      /// space, e.g. "Port 8123Not restarting".
      /// </summary>
      public string status()
      {
          string result = string.Empty;
          if (this._serverThread == null)
          {
              result = result + "Server thread 1 not initialised. ";
          }
          else
          {
              result = result + "Server thread 1 initialised: " + this._serverThread.GetHashCode();
              if (this._serverThread.IsAlive)
              {
                  result = result + " Alive ";
              }
              result = result + " State " + this._serverThread.ThreadState + " ";
          }
          if (this._listener != null)
          {
              result = result + "Listener exists. " + this._listener.GetHashCode() + " ";
              if (this._listener.IsListening)
              {
                  result = result + "Listening. ";
              }
              else
              {
                  result = result + "Not listening. ";
              }
          }
          result = result + "Port " + this.port;
          result = result + (this.isRestarting ? "Restarting" : "Not restarting");
          return result;
      }

    }
}
