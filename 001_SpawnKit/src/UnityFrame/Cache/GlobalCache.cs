using System;
using UnityFrame.HttpClient.TALLELIO;
using UnityFrame.Utils;

namespace UnityFrame.Cache
{
    public class GlobalCache 
    {
        private static readonly Func<GlobalCache> fx = () => new GlobalCache();


        private readonly RBClientSession _session = new RBClientSession();
        private GlobalCache()
        {
            _session.GameApiUrl = "http://203.0.113.10:8009/game.do";
            _session.OpenApiUrl = "http://203.0.113.10:8009/open.do";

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
            _session.token = APPFlexToken + userToken;
        }
    }
}
