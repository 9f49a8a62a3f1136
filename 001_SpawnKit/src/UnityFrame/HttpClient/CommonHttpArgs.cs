/*
 * Keeps HTTP request parameters as name/value pairs in one NameValueCollection. Setting a key
 * replaces its old value instead of adding a second one. A missing key reads as an empty string.
 * ToCollection copies chosen keys out into a new collection, and FromCollection copies keys in
 * from another collection.
 */
using System.Collections.Specialized;

namespace UnityFrame.HttpClient
{
    public class CommonHttpArgs : IHttpArgs
    {
        /// <summary>
        /// 参数集合
        /// </summary>
        protected readonly NameValueCollection _collection = new NameValueCollection();

        public CommonHttpArgs()
        {
        }

        /// <summary>
        /// 获得参数值
        /// </summary>
        /// <param name="key">参数名</param>
        /// <returns></returns>
        public string GetValue(string key)
        {
            // The indexer gives null both for an absent key and for one stored with a null value,
            // so callers see an empty string in both cases.
            return _collection[key] ?? string.Empty;
        }

        /// <summary>
        /// 设置参数值
        /// </summary>
        /// <param name="key">参数名</param>
        /// <param name="val">参数值</param>
        public void SetValue(string key, string val)
        {
            // Set replaces every value under the key. The default NameValueCollection compares
            // keys without regard to case, so "Uid" and "uid" are the same entry.
            _collection.Set(key, val);
        }

        /// <summary>
        /// 获取参数集合
        /// </summary>
        /// <returns></returns>
        public NameValueCollection GetCollection()
        {
            return _collection;
        }

        /// <summary>
        /// 获得部分元素的参数集合
        /// </summary>
        /// <param name="ignoreEmpty">是否忽略空值</param>
        /// <param name="keys">元素列表</param>
        /// <returns></returns>
        public NameValueCollection ToCollection(bool ignoreEmpty, params string[] keys)
        {
            var ret = new NameValueCollection();
            if (keys == null || keys.Length == 0)
            {
                return ret;
            }

            var val = string.Empty;
            foreach (var key in keys)
            {
                val = GetValue(key);
                // For example, with a="1" and b absent, keys ("a","b") give only a="1" when
                // ignoreEmpty is true, and give a="1", b="" when it is false.
                if (!ignoreEmpty || !string.IsNullOrEmpty(val))
                {
                    ret.Set(key, val);
                }
            }
            return ret;
        }

        /// <summary>
        /// 根据集合修改/添加元素值
        /// </summary>
        /// <param name="collection">键值对集合</param>
        /// <param name="clearFlag">是否清除历史记录</param>
        /// <param name="keys">指定元素列表</param>
        public void FromCollection(NameValueCollection collection, bool clearFlag, params string[] keys)
        {
            // An empty or null source returns here, before clearFlag is checked, so the existing
            // values are kept even when clearFlag is true.
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            if (clearFlag)
            {
                _collection.Clear();
            }

            if (keys == null || keys.Length == 0)
            {
                // ALL
                keys = collection.AllKeys;
            }

            foreach (var key in keys)
            {
                // A requested key that the source lacks is stored with a null value. GetValue
                // later reads that as an empty string.
                SetValue(key, collection.Get(key));
            }
        }

        /// <summary>
        /// 清除参数集合
        /// </summary>
        public void Clear()
        {
            _collection.Clear();
        }
    }
}
