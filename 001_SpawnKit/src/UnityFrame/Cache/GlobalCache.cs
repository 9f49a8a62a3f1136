/*
 * Keeps one shared client session, created on first use through SingletonXRig with the fx factory.
 * The session holds the game and open API URLs, a version number and a token. The SPAWNKIT_API
 * environment variable can redirect both URLs. SetToken builds the session token from the app
 * prefix and the user's token.
 */
using System;
using UnityFrame.HttpClient.TALLELIO;
using UnityFrame.Utils;

namespace UnityFrame.Cache
{
    public class GlobalCache 
    {
        /// <summary>
        /// Factory handed to SingletonXRig, which cannot call the private constructor itself.
        /// </summary>
        private static readonly Func<GlobalCache> fx = () => new GlobalCache();


        private readonly RBClientSession _session = new RBClientSession();
        private GlobalCache()
        {
            _session.GameApiUrl = "http://203.0.113.10:8009/game.do";
            _session.OpenApiUrl = "http://203.0.113.10:8009/open.do";

            var api = Environment.GetEnvironmentVariable("SPAWNKIT_API"); //设置时替换两个API地址的scheme/host/port
            if (!string.IsNullOrEmpty(api))
            {
                // Only the scheme, host and port come from the variable; the path and query
                // (/game.do, /open.do) are kept. A value that is not an absolute URI makes the Uri
                // constructor throw.
                _session.GameApiUrl = new Uri(new Uri(api), new Uri(_session.GameApiUrl).PathAndQuery).ToString();
                _session.OpenApiUrl = new Uri(new Uri(api), new Uri(_session.OpenApiUrl).PathAndQuery).ToString();
            }

            _session.VersionNo = "3"; //当前的VersionNo

        }

        public static readonly string APPStaticToken = "YOUR_APP_STATIC_TOKEN";
        public static readonly string APPFlexToken = "YOUR_APP_FLEX_TOKEN";

        /// <summary>
        /// 获得实例
        /// </summary>
        public static GlobalCache Instance
        {
            get { return SingletonXRig<GlobalCache>.Instance(fx); }
        }

        public RBClientSession Session
        {
            get
            {
                return _session;
            }
        }

        public void SetToken(string userToken)
        {
            // The stored token is the app prefix followed by the user token, and each call
            // replaces the previous value.
            _session.token = APPFlexToken + userToken;
        }
    }
}
