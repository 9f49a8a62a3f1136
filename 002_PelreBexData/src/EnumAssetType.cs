namespace PelreBex.Data
{
    /// <summary>
    /// 资产类型
    /// </summary>
    public enum EnumAssetType
    {
        /// <summary>
        /// 未知
        /// </summary>
        None = 0,

        /// <summary>
        /// 钻石
        /// </summary>
        Diamond = 1,

        /// <summary>
        /// 金币
        /// </summary>
        Coin = 2,

        /// <summary>
        /// 人民币(消耗金额,充值等)
        /// </summary>
        Fund = 99,
    }
}
