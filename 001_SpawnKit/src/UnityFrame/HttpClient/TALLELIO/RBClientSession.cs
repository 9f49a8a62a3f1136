using System;
using UnityEngine;

namespace UnityFrame.HttpClient.TALLELIO
{
    public class RBClientSession : ISessionData
    {
        public Guid rid;
        public string GameApiUrl = string.Empty;
        public string OpenApiUrl = string.Empty;

        public string VersionNo = "1";

        /// <summary>
        /// session of web client
        /// </summary>
        public string sidKey { get { return "sid"; } }

        public string sid
        {
            get; set;
        }

        /// <summary>
        /// token of web client
        /// </summary>
        public string tokenKey { get { return "token"; } }

        public string token
        {
            get; set;
        }

        /// <summary>
        /// auth of web client
        /// </summary>
        public string authKey { get { return "RBForm"; } }

        public string auth
        {
            get; set;
        }
    }
}
