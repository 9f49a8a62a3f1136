namespace PelreBex.Data.Transfer
{
    [ProtoBuf.ProtoContract()]
    public enum EnumSyncCode
    {
        /// <summary>
        /// 无操作
        /// </summary>
        None=0,

        /// <summary>
        /// 重新加载账户信息
        /// </summary>
        ReStrart = 1,
        
    }
}
