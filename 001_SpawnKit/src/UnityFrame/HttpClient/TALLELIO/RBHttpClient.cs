/*
 * Sends signed HTTP requests to the game or open API endpoint, choosing the base URL from
 * RBClientSession when the client is constructed. Callers add a signature with AddQuerySign or
 * AddFormSign and then run RequestDTO as a coroutine. RequestDTO builds the request through
 * PrepareWww when it first runs, waits for it and turns the result into a DTORig, which it passes
 * to each handler. In byte-posting mode the form arguments are sent as a query-string body with
 * the session's auth cookie. Network and HTTP failures reach the handlers as DTOs carrying a
 * message code, not as exceptions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using PelreBex.Data.Transfer;
using UnityFrame.Cache;
using UnityFrame.Utils;
using System;

namespace UnityFrame.HttpClient.TALLELIO
{
    public class RBHttpClient : HttpClientBase
    {
        private readonly RBClientSession _session;
        private readonly bool _postBytes = true;

        /// <summary>
        /// gameApi picks GameApiUrl, otherwise OpenApiUrl. The URL is read once here, so a later
        /// change to the session's URLs does not affect this client.
        /// </summary>
        public RBHttpClient(RBClientSession session,
            bool gameApi = true, bool postBytes = true,
            RBWebArgs getArgs = null)
            : base(gameApi ? session.GameApiUrl : session.OpenApiUrl, getArgs, new RBWebArgs())
        {
            _session = session;
            _postBytes = postBytes;
        }

        public RBClientSession Session
        {
            get { return _session; }
        }

        /// <summary>
        /// Handlers also receive failure DTOs (NetWorkClose, DataFormartError), so each handler
        /// must check MsgCode. Handlers run in the order given.
        /// </summary>
        public System.Collections.IEnumerator RequestDTO(params Action<DTORig>[] dtoHandlers)
        {
            DTORig dto = null;
            if (!CheckNetWork())
            {
                // No request is made when the device reports no reachability.
                dto = DTOUtil.CreateCode(EnumMessageCode.NetWorkClose);
            }
            else
            {
                using (WWW request = PrepareWww())
                {
                    yield return request;

                    string err = request.error;
                    if (!string.IsNullOrEmpty(err))
                    {
                        PostError(err, null);
                        dto = DTOUtil.CreateCode(EnumMessageCode.DataFormartError);
                        // The raw WWW error text travels in LocalState, where
                        // GetMessageText(DTORig) appends it to the code's text.
                        dto.LocalState = err;
                    }
                    else
                    {
                        // The body is parsed only when handlers exist; with none, dto stays null
                        // and nothing further happens.
                        if (dtoHandlers != null && dtoHandlers.Length > 0)
                        {
                            dto = DTOUtil.CreateDTOFromBytes(request.bytes);
                        }
                    }
                }
            }

            if (dto != null)
            {
                foreach (var handler in dtoHandlers)
                {
                    handler(dto);
                }
            }
        }

        public System.Collections.IEnumerator RequestDTO<T>(params Action<DTORig<T>>[] dtoHandlers) where T : DTOBase
        {
            DTORig<T> dto = null;
            if (!CheckNetWork())
            {
                dto = DTOUtil.CreateDTO<T>(EnumMessageCode.NetWorkClose, null);
            }
            else
            {
                using (WWW request = PrepareWww())
                {
                    yield return request;

                    string err = request.error;
                    if (!string.IsNullOrEmpty(err))
                    {
                        PostError(err, null);
                        dto = DTOUtil.CreateDTO<T>(EnumMessageCode.DataFormartError, null);
                        dto.LocalState = err;
                    }
                    else
                    {
                        if (dtoHandlers != null && dtoHandlers.Length > 0)
                        {
                            dto = DTOUtil.CreateDTOFromBytes<T>(request.bytes);
                        }
                    }
                }
            }

            if (dto != null)
            {
                foreach (var handler in dtoHandlers)
                {
                    handler(dto);
                }
            }
        }

        /// <summary>
        /// flexToken chooses between the session token and the static app token; the signature
        /// lands in the query arguments.
        /// </summary>
        public void AddQuerySign(bool flexToken = true, bool ridFlag = true, params object[] args)
        {
            this.AddSignCore(QueryArgs, flexToken ? _session.token : GlobalCache.APPStaticToken, ridFlag, args);
        }

        public void AddFormSign(bool flexToken = true, bool ridFlag = true, params object[] args)
        {
            this.AddSignCore(FormArgs, flexToken ? _session.token : GlobalCache.APPStaticToken, ridFlag, args);
        }

        /// <summary>
        /// Builds the key as timestamp + token, then "|" + rid when ridFlag is set, then "|" + each
        /// arg. For example, timestamp "100", token "abc" and args 5 and "x" give
        /// "100abc|&lt;rid&gt;|5|x". The timestamp is also stored as sigTime, so the sent value
        /// matches the one that was signed.
        /// </summary>
        private string AddSignCore(IHttpArgs hash, string token, bool ridFlag = true, params object[] args)
        {
            if (hash == null)
            {
                // With no argument set, nothing is written and an empty signature is returned.
                return string.Empty;
            }

            var strTS = MiscUtil.DateTime2SysTS(MiscUtil.GetServerNowTime()).ToString();
            hash.SetValue("sigTime", strTS);

            var builder = new StringBuilder();
            builder.Append(strTS);
            builder.Append(token);

            if (ridFlag)
            {
                builder.Append("|");
                builder.Append(_session.rid.ToString());
            }

            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    builder.Append("|");
                    builder.Append(args[i].ToString());
                }
            }

            var key = builder.ToString();
            builder.Remove(0, builder.Length);
            builder = null;

            // The key is hashed with MD5 using the format string x2, and the result is stored as
            // sig next to sigTime.
            var sig = CryptoUtil.GetMD5(key, "x2");
            hash.SetValue("sig", sig);

            return sig;
        }

        protected override WWW PrepareWww()
        {
            // With _postBytes false, the request is built by the base class, which then calls
            // PrepareFormData for the cookie.
            if (!_postBytes)
            {
                return base.PrepareWww();
            }

            var header = new Dictionary<string, string>();
            // Sends the auth value as a cookie named by authKey, e.g. "RBForm=<auth>".
            header.Add("Cookie", string.Format("{0}={1}", _session.authKey, _session.auth));

            var url = GetUrl(true);

            // The override below is empty, so _postArgs is posted exactly as the caller and the
            // sign methods left it.
            PrepareFormArgs(_postArgs);

            var qs = HttpUtil.BuildQueryString(_postArgs.GetCollection());

            var bytes = DTOUtil.ToBytes<string>(qs);

            // Passing a byte body makes Unity's WWW issue a POST, with the query string as the
            // body.
            return new WWW(url, bytes, header);
        }

        protected override IHttpArgs CreateCommonArgs()
        {
            return new RBWebArgs();
        }

        protected override void PrepareFormArgs(IHttpArgs args)
        {
        }

        protected override void PrepareFormData(WWWForm form)
        {
            form.headers["Cookie"] = string.Format("{0}={1}", _session.authKey, _session.auth);
        }

        /// <summary>
        /// Empty, so failures surface only through the DTO's message code and LocalState.
        /// </summary>
        protected override void PostError(string error, Exception ex)
        {
        }

        protected bool CheckNetWork()
        {
            // Fails only on NotReachable; a reachable network does not mean the server will
            // answer, which is why RequestDTO still checks request.error.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
