/*
 * Protobuf contracts for asset lists, each item pairing an EnumAssetType code with a value.
 * DataHolder.UpdateAsset reads only the Diamond and Coin items. DTOPayStart carries a new order's
 * bill id.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 资产列表(消耗,价格或变化后的资产)
    /// </summary>
    [ProtoContract]
    public class DTOAssetList : DTOBase
    {
        [ProtoMember(1)]
        public List<DTOAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 资产
    /// </summary>
    [ProtoContract]
    public class DTOAssetItem
    {
        /// <summary>
        /// 资产类型(EnumAssetType)
        /// </summary>
        [ProtoMember(1)]
        public int AssetType { get; set; }

        [ProtoMember(2)]
        public int Value { get; set; }
    }

    /// <summary>
    /// 新建订单
    /// </summary>
    [ProtoContract]
    public class DTOPayStart : DTOBase
    {
        [ProtoMember(1)]
        public string BillId { get; set; }
    }
}
