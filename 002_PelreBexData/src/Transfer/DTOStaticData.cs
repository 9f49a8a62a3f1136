/*
 * Static configuration tables as plain classes without protobuf attributes. Costs and prices are
 * lists of StaticAssetItem, each an EnumAssetType code with a value. Heroes have a level cap and
 * level cost rows; cars have three stat groups; mission stages have goal and prize lists.
 */
using System.Collections.Generic;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 静态配置(RoleMisc)
    /// </summary>
    public class DTOStaticData
    {
        /// <summary>
        /// UpgradeRoleUI reads HeroName and MaxLv from these rows by HeroNo.
        /// </summary>
        public List<StaticHeroItem> HeroList { get; set; }

        public List<StaticHeroBuff> HeroBuffList { get; set; }

        /// <summary>
        /// Each row pairs a level with the assets it costs; UpgradeRoleUI asks for the cost of
        /// HeroLv + 1.
        /// </summary>
        public List<StaticHeroLevel> HeroLevelList { get; set; }

        public List<StaticCarItem> CarList { get; set; }

        public List<StaticCarLevel> CarLevelList { get; set; }

        public List<StaticWareItem> ShopWareList { get; set; }

        public List<StaticMissionItem> MissionStageList { get; set; }

        public List<StaticMissionEvalTypeItem> MissionEvalList { get; set; }
    }

    /// <summary>
    /// 人物配置
    /// </summary>
    public class StaticHeroItem
    {
        public int HeroNo { get; set; }

        public string HeroName { get; set; }

        /// <summary>
        /// UpgradeRoleUI shows MAX and disables the upgrade once HeroLv reaches this value.
        /// </summary>
        public int MaxLv { get; set; }

        public string SkillCode { get; set; }

        public List<StaticAssetItem> AssetList { get; set; }

        public int MaxProp1 { get; set; }

        public int MaxProp2 { get; set; }

        public int MaxProp3 { get; set; }

        public int MaxProp4 { get; set; }

        public int MaxProp5 { get; set; }
    }

    /// <summary>
    /// 人物加成(每级)
    /// </summary>
    public class StaticHeroBuff
    {
        public int BuffNo { get; set; }

        public int BuffPer { get; set; }

        public int BuffVal { get; set; }
    }

    /// <summary>
    /// 人物升级消耗
    /// </summary>
    public class StaticHeroLevel
    {
        public int HeroLevel { get; set; }

        /// <summary>
        /// UpgradeRoleUI shows only the first item of such a cost list.
        /// </summary>
        public List<StaticAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 赛车配置
    /// </summary>
    public class StaticCarItem
    {
        public int CarNo { get; set; }

        public string CarName { get; set; }

        public string Rank { get; set; }

        public string SkillCode { get; set; }

        public string SkillMemo { get; set; }

        public List<StaticAssetItem> AssetList { get; set; }

        public float AccSpeedRaw { get; set; }

        public float AccSpeedPlus { get; set; }

        public float AccSpeddMax { get; set; }

        public float MaxSpeedRaw { get; set; }

        public float MaxSpeedPlus { get; set; }

        public float MaxSpeedMax { get; set; }

        public float MaxDistanceRaw { get; set; }

        public float MaxDistancePlus { get; set; }

        public float MaxDistanceMax { get; set; }
    }

    /// <summary>
    /// 赛车升级消耗
    /// </summary>
    public class StaticCarLevel
    {
        public int CarLevel { get; set; }

        public List<StaticAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 商品
    /// </summary>
    public class StaticWareItem
    {
        public int WareNo { get; set; }

        public string WareName { get; set; }

        public List<StaticAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 任务关卡
    /// </summary>
    public class StaticMissionItem
    {
        public int StageId { get; set; }

        public int LimitOil { get; set; }

        public List<StaticMissionEvalItem> EvalList { get; set; }

        public List<StaticMissionPrizeItem> PrizeList { get; set; }
    }

    /// <summary>
    /// 关卡要求
    /// </summary>
    public class StaticMissionEvalItem
    {
        /// <summary>
        /// Holds EnumMissionCond codes: 1 distance, 2 time, 4 rank. The race HUD shows the
        /// countdown value for the time type and the current value for the others.
        /// </summary>
        public int EvalType { get; set; }

        public int EvalValue { get; set; }

        public int CountDownFlag { get; set; }

        public string EvalMemo { get; set; }
    }

    /// <summary>
    /// 关卡奖励
    /// </summary>
    public class StaticMissionPrizeItem
    {
        public int PrizeType { get; set; }

        public int PrizeValue { get; set; }
    }

    /// <summary>
    /// 关卡要求类型
    /// </summary>
    public class StaticMissionEvalTypeItem
    {
        public int EvalType { get; set; }

        public int RevertFlag { get; set; }
    }

    /// <summary>
    /// 资产(价格,消耗)
    /// </summary>
    public class StaticAssetItem
    {
        /// <summary>
        /// UpgradeRoleUI shows the diamond icon for the Diamond type and the money icon for any
        /// other.
        /// </summary>
        public int AssetType { get; set; }

        public int Value { get; set; }
    }
}
