/*
 * Holds one numeric code paired with its text memo.
 */
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    public class StaticMesssageCodeItem
    {
        public int Code { get; set; }

        public string Memo { get; set; }
    }
}
