// Stand-in for the Unity engine's WWW and WWWForm: a real HTTP request through HttpClient (a POST
// of the form when one is given, a GET otherwise); a coroutine yielding it waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields sent url-encoded in a POST.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<(string text, string error)> request;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            request = Send(url, form);
        }

        static async Task<(string, string)> Send(string url, WWWForm form)
        {
            try
            {
                using HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                string body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    return (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                }
                return (body, null);
            }
            catch (Exception e)
            {
                return ("", e.Message);
            }
        }

        public bool isDone => request.IsCompleted;
        public override bool keepWaiting => !isDone;

        /// <summary>Null on success, else what went wrong (null while not done).</summary>
        public string error => isDone ? request.Result.error : null;

        public string text => isDone ? request.Result.text : "";

        /// <summary>A blank placeholder texture after a successful download (no image decoding).</summary>
        public Texture2D texture => isDone && error == null ? new Texture2D(8, 8) : null;

        public void Dispose()
        {
        }
    }
}
