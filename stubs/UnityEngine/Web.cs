// Stand-in for the game engine (UnityEngine): WWW and WWWForm over real HTTP. A request runs in the
// background; a coroutine that yields it waits until it is done. Form fields are posted url-encoded.
// Without a network (PUZZLE_OFFLINE=1) a request ends at once with an error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public byte[] data
        {
            get
            {
                return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? string.Empty))));
            }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Here a request gives up after 30 seconds and ends with an error, whereas Unity's WWW
        /// sets no such time limit.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task _request;

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            _request = Run(form);
        }

        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }

        public bool isDone
        {
            get { return _request.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string text
        {
            get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
        }

        private async Task Run(WWWForm form)
        {
            // This stub ends at once with an error when no network is reported, whereas Unity's
            // WWW still attempts the request.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = "No network";
                return;
            }
            try
            {
                HttpResponseMessage response;
                if (form == null)
                {
                    response = await Client.GetAsync(url).ConfigureAwait(false);
                }
                else
                {
                    var content = new ByteArrayContent(form.data);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    response = await Client.PostAsync(url, content).ConfigureAwait(false);
                }
                bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
