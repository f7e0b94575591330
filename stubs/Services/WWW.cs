// Stand-in for Unity's UnityEngine.WWW (not Unity's code): a real HTTP GET through HttpClient, run in the
// background, honouring the http_proxy environment variable; a coroutine yielding it resumes when it is done.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

        private readonly Task task;
        private byte[] body = new byte[0];
        private string err;

        public WWW(string url)
        {
            HttpClient client = Client();
            task = Task.Run(() => Fetch(client, url));
        }

        public string error { get { return task.IsCompleted ? err : null; } }
        public string text { get { return task.IsCompleted ? Encoding.UTF8.GetString(body) : string.Empty; } }

        // Simulated frames run far faster than the network, so the first poll waits for the reply (bounded by the timeout).
        public override bool keepWaiting
        {
            get
            {
                task.Wait(Timeout + TimeSpan.FromSeconds(1));
                return !task.IsCompleted;
            }
        }

        // Texture2D.LoadImage takes the image's size, as the engine resizes the texture to it.
        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(task.IsCompleted ? body : new byte[0]);
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        private void Fetch(HttpClient client, string u)
        {
            try
            {
                using (HttpResponseMessage resp = client.GetAsync(u).GetAwaiter().GetResult())
                {
                    body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!resp.IsSuccessStatusCode)
                        err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                body = new byte[0];
                err = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        // One client per http_proxy value, read at each request so a test may point it at its own server.
        private static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? string.Empty;
            lock (clients)
            {
                HttpClient c;
                if (!clients.TryGetValue(proxy, out c))
                {
                    HttpClientHandler handler = new HttpClientHandler();
                    if (proxy != string.Empty)
                    {
                        handler.Proxy = new WebProxy(proxy);
                        handler.UseProxy = true;
                    }
                    else
                    {
                        handler.UseProxy = false;
                    }
                    c = new HttpClient(handler) { Timeout = Timeout };
                    clients[proxy] = c;
                }
                return c;
            }
        }
    }
}
