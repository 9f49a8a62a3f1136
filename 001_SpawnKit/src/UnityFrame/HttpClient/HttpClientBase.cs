using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using UnityEngine;

namespace UnityFrame.HttpClient
{
    public abstract class HttpClientBase : IDisposable
    {
        protected string _baseUrl;
        protected IHttpArgs _getArgs;
        protected IHttpArgs _postArgs;

        /// <summary>
        /// Either holder may be null here. QueryArgs and FormArgs create a holder through
        /// CreateCommonArgs when it is first needed.
        /// </summary>
        protected HttpClientBase(string uri, IHttpArgs getArgs = null, IHttpArgs postArgs = null)
        {
            this._baseUrl = uri;
            this._getArgs = getArgs;
            this._postArgs = postArgs;
        }

        public void Dispose()
        {
            Clear();
        }

        public IHttpArgs QueryArgs
        {
            get
            {
                if (null == _getArgs)
                {
                    _getArgs = CreateCommonArgs();
                }
                return _getArgs;
            }
        }

        public IHttpArgs FormArgs
        {
            get
            {
                if (null == _postArgs)
                {
                    _postArgs = CreateCommonArgs();
                }
                return _postArgs;
            }
        }

        public int Timeout { get; set; }

        public void AddQueryArgs(string key, string val)
        {
            QueryArgs.SetValue(key, val);
        }

        public void AddFormArgs(string key, string val)
        {
            FormArgs.SetValue(key, val);
        }

        #region Request-Response
        // BYTES
        public IEnumerator RequestBytes(Action<byte[]> bytesHandler, Action<string> textHandler)
        {
            // The iterator body first runs when the coroutine is advanced, so the URL and form are
            // built from whatever arguments exist at that moment, not when RequestBytes was
            // called.
            using (var request = PrepareWww())
            {
                yield return request;

                if (!string.IsNullOrEmpty(request.error))
                {
                    // On an error, PostError gets a null exception and neither handler is called.
                    PostError(request.error, null);
                    yield break;
                }

                if (request.isDone)
                {
                    if (null != bytesHandler)
                    {
                        // Both handlers may be set. The byte handler runs before the text handler
                        // on the same response.
                        bytesHandler(request.bytes);
                    }
                    if (null != textHandler)
                    {
                        textHandler(request.text);
                    }
                }
            }
        }

        // ASSET
        public IEnumerator RequestUnity<T>(Action<T> assetHandler)
            where T : UnityEngine.Object
        {
            using (var request = PrepareWww())
            {
                yield return request;

                if (!string.IsNullOrEmpty(request.error))
                {
                    PostError(request.error, null);
                    yield break;
                }

                if (request.isDone && (null != assetHandler))
                {
                    // The branches below match T exactly, so any other type, such as a Sprite,
                    // calls no handler at all.
                    if (typeof(T) == typeof(Texture2D))
                    {
                        if (null != request.texture)
                        {
                            assetHandler(request.texture as T);
                        }
                    }
                    else if (typeof(T) == typeof(AudioClip))
                    {
                        if (null != request.audioClip)
                        {
                            assetHandler(request.audioClip as T);
                        }
                    }
                    else if (typeof(T) == typeof(AssetBundle))
                    {
                        if (null != request.assetBundle)
                        {
                            assetHandler(request.assetBundle as T);
                        }
                    }
                    else if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(UnityEngine.Object))
                    {
                        if (null != request.assetBundle)
                        {
                            // GameObject and Object requests take the bundle's mainAsset. If that
                            // asset is not a T, the handler receives null. Unload(false) releases
                            // the bundle after the handler returns but keeps the assets already
                            // loaded.
                            assetHandler(request.assetBundle.mainAsset as T);
                            request.assetBundle.Unload(false);
                        }
                    }
                }
            }
        }
        #endregion

        public virtual void Clear()
        {
            if (null != _getArgs)
            {
                _getArgs.Clear();
            }
            if (null != _postArgs)
            {
                _postArgs.Clear();
            }
            // The holders are dropped, so the next QueryArgs or FormArgs access starts from a
            // fresh, empty holder.
            _getArgs = _postArgs = null;
        }

        protected virtual WWW PrepareWww()
        {
            var url = GetUrl();
            var form = GetForm();

            WWW request = null;
            // GetForm returns null only when no form holder exists. Touching FormArgs even once,
            // without adding any field, turns the request into a POST.
            if (null == form)
            {
                request = new WWW(url);
            }
            else
            {
                request = new WWW(url, form);
            }
            return request;
        }

        protected virtual IHttpArgs CreateCommonArgs()
        {
            return new CommonHttpArgs();
        }

        /// <summary>
        /// The argument may be null. An override that adds values through AddQueryArgs creates the
        /// holder, and GetUrl rereads the field afterwards, so those values are still used.
        /// </summary>
        protected virtual void PrepareQueryArgs(IHttpArgs args)
        {
            PrepareArgs(args);
        }

        protected virtual void PrepareFormArgs(IHttpArgs args)
        {
            PrepareArgs(args);
        }

        protected virtual void PrepareArgs(IHttpArgs args)
        {
        }

        /// <summary>
        /// Runs on the new form before the fields from the form arguments are added to it.
        /// </summary>
        protected virtual void PrepareFormData(WWWForm form)
        {
        }

        #region Utils functions
        // GET
        protected virtual void PostError(string error, Exception ex)
        {
        }

        /// <summary>
        /// Query values are escaped by default, while form fields (GetForm) are not.
        /// </summary>
        protected string GetUrl(bool escapeFlag = true)
        {
            PrepareQueryArgs(_getArgs);
            if (null == _getArgs)
            {
                return _baseUrl;
            }
            return HttpUtil.BuildQueryUrl(_baseUrl, _getArgs.GetCollection(), escapeFlag);
        }

        // POST
        protected WWWForm GetForm(bool escapeFlag = false)
        {
            PrepareFormArgs(_postArgs);
            if (null == _postArgs)
            {
                return null;
            }

            var form = new WWWForm();
            PrepareFormData(form);

            var nvc = _postArgs.GetCollection();
            string key, val;
            for (var idx = 0; idx < nvc.Count; ++idx)
            {
                key = nvc.GetKey(idx);
                val = nvc.Get(idx);
                // Null keys and null values are skipped, including keys stored with null by
                // FromCollection.
                if (null == key || null == val)
                {
                    continue;
                }

                if (escapeFlag)
                {
                    key = Uri.EscapeDataString(key);
                    val = Uri.EscapeDataString(val);
                }

                form.AddField(key, val);
            }

            return form;
        }
        #endregion
    }

    public static class HttpUtil
    {
        public static string BuildQueryUrl(string baseUrl, NameValueCollection nvc, bool escapeFlag = false)
        {
            if (null == nvc || nvc.Count == 0)
            {
                return baseUrl;
            }

            var ub = new Uri(baseUrl);
            var queryString = BuildQueryString(nvc, escapeFlag);
            // If every pair was skipped, the query string is empty and baseUrl comes back
            // unchanged.
            if (!string.IsNullOrEmpty(queryString))
            {
                baseUrl = string.Format("{0}{1}{2}",
                    baseUrl,
                    (ub.Query.Length == 0) ? "?" : "&",
                    queryString);
            }
            return baseUrl;
        }

        public static string BuildQueryString(NameValueCollection nvc, bool escapeFlag = false)
        {
            if (null == nvc || nvc.Count == 0)
            {
                return string.Empty;
            }

            string key, val;
            var sb = new StringBuilder();

            for (var idx = 0; idx < nvc.Count; ++idx)
            {
                key = nvc.GetKey(idx);
                val = nvc.Get(idx);

                if (null == key || null == val)
                {
                    continue;
                }

                if (escapeFlag)
                {
                    key = Uri.EscapeDataString(key);
                    val = Uri.EscapeDataString(val);
                }

                // Only the first pair goes in without a leading '&'.
                if (sb.Length == 0)
                {
                    sb.AppendFormat("{0}={1}", key, val);
                }
                else
                {
                    sb.AppendFormat("&{0}={1}", key, val);
                }
            }

            var ret = sb.ToString();
            sb.Remove(0, sb.Length);
            return ret;
        }
    }
}
