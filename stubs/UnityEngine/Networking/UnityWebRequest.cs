// Stand-in for the engine's UnityWebRequest: a real HTTP GET in the background. The setting
// WEB_REQUEST_HOST (for example http://127.0.0.1:8000) replaces the scheme and host of a
// requested URL; without it the request fails at once, as on a phone that is offline.
using System;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private readonly string url;
        private volatile bool done;
        internal string text;

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public bool isDone
        {
            get { return done; }
        }

        public bool isError { get; private set; }

        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public void Send()
        {
            string host = Environment.GetEnvironmentVariable("WEB_REQUEST_HOST");
            if (string.IsNullOrEmpty(host))
            {
                End(null, "Cannot resolve destination host");
                return;
            }
            Uri target = new Uri(new Uri(host), new Uri(url).PathAndQuery);
            Task.Run(() =>
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        End(client.DownloadString(target), null);
                    }
                }
                catch (Exception e)
                {
                    End(null, e.Message);
                }
            });
        }

        private void End(string body, string failure)
        {
            text = body;
            error = failure;
            isError = failure != null;
            done = true;
        }
    }

    public static class DownloadHandlerBuffer
    {
        public static string GetContent(UnityWebRequest request)
        {
            return request.text;
        }
    }
}
