/*
 * Race and mission contracts. Each start reply carries a RaceId. End replies carry the changed
 * assets and the worn car, and the mission end also carries the updated progress. Open stage ids
 * encode mapId*100+stage, as DataHolder.GetMissionIndex reads them; 305 is map 3, stage 5.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 积分赛开始
    /// </summary>
    [ProtoContract]
    public class DTOScoreRaceStart : DTOBase
    {
        [ProtoMember(1)]
        public Guid RaceId { get; set; }
    }

    /// <summary>
    /// 积分赛结算
    /// </summary>
    [ProtoContract]
    public class DTOScoreRaceEnd : DTOBase
    {
        /// <summary>
        /// Passed to DataHolder.UpdateAsset, an empty list leaves coin and diamond unchanged.
        /// </summary>
        [ProtoMember(1)]
        public List<DTOAssetItem> AssetList { get; set; }

        /// <summary>
        /// 损耗后的赛车
        /// </summary>
        [ProtoMember(2)]
        public DTOCarItem CarInfo { get; set; }
    }

    /// <summary>
    /// 任务信息
    /// </summary>
    [ProtoContract]
    public class DTOMissionRole : DTOBase
    {
        [ProtoMember(1)]
        public DTOMissionRoleItem RoleInfo { get; set; }

        [ProtoMember(2)]
        public List<DTOAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 角色的任务进度
    /// </summary>
    [ProtoContract]
    public class DTOMissionRoleItem
    {
        /// <summary>
        /// 已解锁关卡
        /// </summary>
        [ProtoMember(1)]
        public List<int> OpenStageList { get; set; }

        /// <summary>
        /// 当前关卡
        /// </summary>
        [ProtoMember(2)]
        public int DoingStageId { get; set; }
    }

    /// <summary>
    /// 任务赛开始
    /// </summary>
    [ProtoContract]
    public class DTOMissionRaceStart : DTOBase
    {
        [ProtoMember(1)]
        public Guid RaceId { get; set; }

        /// <summary>
        /// Same mapId*100+stage form as the entries of OpenStageList.
        /// </summary>
        [ProtoMember(2)]
        public int StageId { get; set; }
    }

    /// <summary>
    /// 任务赛结算
    /// </summary>
    [ProtoContract]
    public class DTOMissionRaceEnd : DTOBase
    {
        [ProtoMember(1)]
        public List<DTOAssetItem> AssetList { get; set; }

        [ProtoMember(2)]
        public DTOCarItem CarInfo { get; set; }

        /// <summary>
        /// The progress after the race, of the form DataHolder.SetMissionInfo stores.
        /// </summary>
        [ProtoMember(3)]
        public DTOMissionRoleItem RoleInfo { get; set; }
    }
}
