using System.Collections.Generic;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 静态配置(RoleMisc)
    /// </summary>
    [ProtoContract]
    public class DTOStaticData
    {
        [ProtoMember(1)]
        public List<StaticHeroItem> HeroList { get; set; }

        [ProtoMember(2)]
        public List<StaticHeroBuff> HeroBuffList { get; set; }

        [ProtoMember(3)]
        public List<StaticHeroLevel> HeroLevelList { get; set; }

        [ProtoMember(4)]
        public List<StaticCarItem> CarList { get; set; }

        [ProtoMember(5)]
        public List<StaticCarLevel> CarLevelList { get; set; }

        [ProtoMember(6)]
        public List<StaticWareItem> ShopWareList { get; set; }

        [ProtoMember(7)]
        public List<StaticMissionItem> MissionStageList { get; set; }

        [ProtoMember(8)]
        public List<StaticMissionEvalTypeItem> MissionEvalList { get; set; }
    }

    /// <summary>
    /// 人物配置
    /// </summary>
    [ProtoContract]
    public class StaticHeroItem
    {
        [ProtoMember(1)]
        public int HeroNo { get; set; }

        [ProtoMember(2)]
        public string HeroName { get; set; }

        [ProtoMember(3)]
        public int MaxLv { get; set; }

        [ProtoMember(4)]
        public string SkillCode { get; set; }

        [ProtoMember(5)]
        public List<StaticAssetItem> AssetList { get; set; }

        [ProtoMember(6)]
        public int MaxProp1 { get; set; }

        [ProtoMember(7)]
        public int MaxProp2 { get; set; }

        [ProtoMember(8)]
        public int MaxProp3 { get; set; }

        [ProtoMember(9)]
        public int MaxProp4 { get; set; }

        [ProtoMember(10)]
        public int MaxProp5 { get; set; }
    }

    /// <summary>
    /// 人物加成(每级)
    /// </summary>
    [ProtoContract]
    public class StaticHeroBuff
    {
        [ProtoMember(1)]
        public int BuffNo { get; set; }

        [ProtoMember(2)]
        public int BuffPer { get; set; }

        [ProtoMember(3)]
        public int BuffVal { get; set; }
    }

    /// <summary>
    /// 人物升级消耗
    /// </summary>
    [ProtoContract]
    public class StaticHeroLevel
    {
        [ProtoMember(1)]
        public int HeroLevel { get; set; }

        [ProtoMember(2)]
        public List<StaticAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 赛车配置
    /// </summary>
    [ProtoContract]
    public class StaticCarItem
    {
        [ProtoMember(1)]
        public int CarNo { get; set; }

        [ProtoMember(2)]
        public string CarName { get; set; }

        [ProtoMember(3)]
        public string Rank { get; set; }

        [ProtoMember(4)]
        public string SkillCode { get; set; }

        [ProtoMember(5)]
        public string SkillMemo { get; set; }

        [ProtoMember(6)]
        public List<StaticAssetItem> AssetList { get; set; }

        [ProtoMember(7)]
        public float AccSpeedRaw { get; set; }

        [ProtoMember(8)]
        public float AccSpeedPlus { get; set; }

        [ProtoMember(9)]
        public float AccSpeddMax { get; set; }

        [ProtoMember(10)]
        public float MaxSpeedRaw { get; set; }

        [ProtoMember(11)]
        public float MaxSpeedPlus { get; set; }

        [ProtoMember(12)]
        public float MaxSpeedMax { get; set; }

        [ProtoMember(13)]
        public float MaxDistanceRaw { get; set; }

        [ProtoMember(14)]
        public float MaxDistancePlus { get; set; }

        [ProtoMember(15)]
        public float MaxDistanceMax { get; set; }
    }

    /// <summary>
    /// 赛车升级消耗
    /// </summary>
    [ProtoContract]
    public class StaticCarLevel
    {
        [ProtoMember(1)]
        public int CarLevel { get; set; }

        [ProtoMember(2)]
        public List<StaticAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 商品
    /// </summary>
    [ProtoContract]
    public class StaticWareItem
    {
        [ProtoMember(1)]
        public int WareNo { get; set; }

        [ProtoMember(2)]
        public string WareName { get; set; }

        [ProtoMember(3)]
        public List<StaticAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 任务关卡
    /// </summary>
    [ProtoContract]
    public class StaticMissionItem
    {
        [ProtoMember(1)]
        public int StageId { get; set; }

        [ProtoMember(2)]
        public int LimitOil { get; set; }

        [ProtoMember(3)]
        public List<StaticMissionEvalItem> EvalList { get; set; }

        [ProtoMember(4)]
        public List<StaticMissionPrizeItem> PrizeList { get; set; }
    }

    /// <summary>
    /// 关卡要求
    /// </summary>
    [ProtoContract]
    public class StaticMissionEvalItem
    {
        [ProtoMember(1)]
        public int EvalType { get; set; }

        [ProtoMember(2)]
        public int EvalValue { get; set; }

        [ProtoMember(3)]
        public int CountDownFlag { get; set; }

        [ProtoMember(4)]
        public string EvalMemo { get; set; }
    }

    /// <summary>
    /// 关卡奖励
    /// </summary>
    [ProtoContract]
    public class StaticMissionPrizeItem
    {
        [ProtoMember(1)]
        public int PrizeType { get; set; }

        [ProtoMember(2)]
        public int PrizeValue { get; set; }
    }

    /// <summary>
    /// 关卡要求类型
    /// </summary>
    [ProtoContract]
    public class StaticMissionEvalTypeItem
    {
        [ProtoMember(1)]
        public int EvalType { get; set; }

        [ProtoMember(2)]
        public int RevertFlag { get; set; }
    }

    /// <summary>
    /// 资产(价格,消耗)
    /// </summary>
    [ProtoContract]
    public class StaticAssetItem
    {
        [ProtoMember(1)]
        public int AssetType { get; set; }

        [ProtoMember(2)]
        public int Value { get; set; }
    }
}
