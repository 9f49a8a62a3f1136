// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through System.Net.Http, run as a Task.
// A coroutine yielding a WWW resumes once it is done; Engine.Pending counts it until then.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> formHeaders = new Dictionary<string, string>();

        public Dictionary<string, string> headers
        {
            // In this stub the headers start empty and are never filled; Unity's WWWForm also
            // lists the form's Content-Type here. The stub sets that type on the request itself,
            // and only when it posts data.
            get { return formHeaders; }
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0)
                        sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? string.Empty));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();

        readonly string requestUrl;
        volatile bool done;
        string errorText;
        byte[] body = new byte[0];

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            requestUrl = url;
            Engine.AddWait(this);
            Task.Run(() => Send(postData, headers));
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, requestUrl);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (headers != null)
                {
                    foreach (var h in headers)
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await http.SendAsync(request))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            done = true;
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return done ? errorText : null; }
        }

        public byte[] bytes
        {
            get { return done ? body : new byte[0]; }
        }

        public string text
        {
            get { return done ? Encoding.UTF8.GetString(body) : string.Empty; }
        }

        // No images, sounds or bundles come over the wire here.
        public Texture2D texture
        {
            // The texture is always null in this stub, while Unity's WWW decodes the downloaded
            // image into a Texture2D.
            get { return null; }
        }

        public AudioClip audioClip
        {
            get { return null; }
        }

        public AssetBundle assetBundle
        {
            get { return null; }
        }

        /// <summary>
        /// Dispose does nothing here, while Unity's WWW aborts the request; here the request runs
        /// on to its end.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset
        {
            get { return null; }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
