// Stand-in for the Unity engine's WWW and WWWForm: real HTTP. The setting GAME_SERVER_URL
// (default http://127.0.0.1:5080) points every request's scheme, host and port at the server
// stand-in on this machine, keeping path and query, so nothing leaves this machine. A coroutine that yields a WWW resumes when
// it is done; the frame waits for the answer, so the simulated clock stays the same. WWW goes
// there directly: http_proxy is for AdController's reachability probe only.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<HttpResponseMessage> request;
        byte[] body;
        string failure;
        bool finished;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            url = Redirect(url);
            try
            {
                request = form == null ? client.GetAsync(url) : client.PostAsync(url, new FormUrlEncodedContent(form.fields));
            }
            catch (Exception e) { failure = e.Message; finished = true; }
        }

        static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server)) server = "http://127.0.0.1:5080";
            Uri u = new Uri(url);
            return server.TrimEnd('/') + u.PathAndQuery;
        }

        void Complete()
        {
            if (finished) return;
            finished = true;
            try
            {
                HttpResponseMessage response = request.GetAwaiter().GetResult();
                body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { failure = e.InnerException != null ? e.InnerException.Message : e.Message; }
        }

        public override bool keepWaiting { get { Complete(); return false; } }
        /// <summary>Releases the answer; a request still under way is left to finish.</summary>
        public void Dispose() { if (request != null && request.IsCompletedSuccessfully) request.Result.Dispose(); }
        public string error { get { Complete(); return failure; } }
        public string text { get { Complete(); return body == null ? "" : System.Text.Encoding.UTF8.GetString(body); } }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            Complete();
            texture.data = body;
            // A PNG's header chunk, just after its 8-byte signature, holds its width and height.
            if (body != null && body.Length >= 24 && body[1] == 'P' && body[2] == 'N' && body[3] == 'G')
            {
                texture.width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(16));
                texture.height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(20));
            }
        }

        /// <summary>URL escaping as the engine does it: spaces as '+', other reserved bytes as %xx.</summary>
        public static string EscapeURL(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s);
        }
    }
}
