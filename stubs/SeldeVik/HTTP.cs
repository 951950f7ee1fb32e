// Stand-in for the SDK's HTTP client copy: one request sent through HttpClient without blocking; the caller polls isDone.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SeldeVik.HTTP
{
    public class Request
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string method;
        readonly string uri;
        readonly byte[] bytes;
        volatile bool done;

        public Request(string method, string uri) : this(method, uri, null) { }
        public Request(string method, string uri, byte[] bytes)
        {
            this.method = method;
            this.uri = uri;
            this.bytes = bytes;
        }

        public bool isDone { get { return done; } }
        public Response response { get; private set; }
        public Exception exception { get; private set; }

        // Starts the request and returns at once; response or exception is set before isDone turns true.
        public void Send()
        {
            UnityEngine.EngineHost.Track(Task.Run(async () =>
            {
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (bytes != null) message.Content = new ByteArrayContent(bytes);
                    using (HttpResponseMessage answer = await client.SendAsync(message))
                    {
                        byte[] body = await answer.Content.ReadAsByteArrayAsync();
                        response = new Response((int)answer.StatusCode, body);
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }
                finally
                {
                    done = true;
                }
            }));
        }
    }

    public class Response
    {
        readonly byte[] bytes;

        internal Response(int status, byte[] bytes)
        {
            this.status = status;
            this.bytes = bytes;
        }

        public int status { get; private set; }
        public string Text { get { return Encoding.UTF8.GetString(bytes); } }
    }
}
