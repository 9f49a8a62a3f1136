/*
 * Leaderboard reply: one page of rank items, today's and this week's best scores, the player's own
 * day and week entries, and the page count.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 排行榜
    /// </summary>
    [ProtoContract]
    public class DTORankList : DTOBase
    {
        /// <summary>
        /// Only the items of the requested page.
        /// </summary>
        [ProtoMember(1)]
        public List<DTORankItem> RankList { get; set; }

        /// <summary>
        /// 今日最高分
        /// </summary>
        [ProtoMember(2)]
        public int MaxDayScore { get; set; }

        /// <summary>
        /// 本周最高分
        /// </summary>
        [ProtoMember(3)]
        public int MaxWeekScore { get; set; }

        /// <summary>
        /// The player's own entry for today, sent apart from the page so it can be shown even when
        /// not on it.
        /// </summary>
        [ProtoMember(4)]
        public DTORankItem MyDayRank { get; set; }

        [ProtoMember(5)]
        public DTORankItem MyWeekRank { get; set; }

        /// <summary>
        /// PageCount bounds the pages a screen can request.
        /// </summary>
        [ProtoMember(6)]
        public DTOPageInfo PageInfo { get; set; }
    }

    /// <summary>
    /// 排名
    /// </summary>
    [ProtoContract]
    public class DTORankItem
    {
        [ProtoMember(1)]
        public int RankNo { get; set; }

        [ProtoMember(2)]
        public int Score { get; set; }

        [ProtoMember(3)]
        public string rname { get; set; }

        [ProtoMember(4)]
        public int OnHeroNo { get; set; }

        [ProtoMember(5)]
        public int OnHeroLevel { get; set; }

        [ProtoMember(6)]
        public int OnCarNo { get; set; }
    }

    /// <summary>
    /// 分页
    /// </summary>
    [ProtoContract]
    public class DTOPageInfo
    {
        [ProtoMember(1)]
        public int PageCount { get; set; }
    }
}
