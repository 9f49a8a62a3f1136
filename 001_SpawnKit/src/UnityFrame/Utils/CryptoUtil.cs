/*
 * MD5 of UTF-8 text as a string: each of the 16 hash bytes is formatted with the given format, so
 * "x2" gives 32 lowercase hex digits. The MD5 instance is disposed by the using block.
 */
using System.Security.Cryptography;
using System.Text;

namespace UnityFrame.Utils
{
    public static class CryptoUtil
    {
        /// <summary>
        /// UTF-8文本的MD5, 每个字节按format格式化(如"x2")
        /// </summary>
        public static string GetMD5(string text, string format)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                var sb = new StringBuilder();
                foreach (var b in bytes)
                {
                    sb.Append(b.ToString(format));
                }
                return sb.ToString();
            }
        }
    }
}
