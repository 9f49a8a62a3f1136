/*
 * Request argument set: store key/value pairs, read them as a NameValueCollection, or clear them.
 */
using System.Collections.Specialized;

namespace UnityFrame.HttpClient
{
    /// <summary>
    /// 请求参数集合
    /// </summary>
    public interface IHttpArgs
    {
        void SetValue(string key, string val);

        NameValueCollection GetCollection();

        void Clear();
    }
}
