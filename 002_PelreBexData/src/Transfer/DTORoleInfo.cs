/*
 * Role state from the server. DTORoleInfo holds the role with its active hero, active car and
 * assets; DTORoleDetail holds every hero, car and asset. DataHolder keeps one of each and, on
 * updates, replaces list entries by number and the basic copy when it is the active one.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 角色基本信息
    /// </summary>
    [ProtoContract]
    public class DTORoleInfo : DTOBase
    {
        [ProtoMember(1)]
        public DTORoleItem RoleInfo { get; set; }

        /// <summary>
        /// 出战人物
        /// </summary>
        [ProtoMember(2)]
        public DTOHeroItem HeroInfo { get; set; }

        /// <summary>
        /// 出战赛车
        /// </summary>
        [ProtoMember(3)]
        public DTOCarItem CarInfo { get; set; }

        [ProtoMember(4)]
        public List<DTOAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 角色详细信息(人物,赛车,资产)
    /// </summary>
    [ProtoContract]
    public class DTORoleDetail : DTOBase
    {
        /// <summary>
        /// Searched with Find by HeroNo, so with duplicate numbers the first entry wins.
        /// </summary>
        [ProtoMember(1)]
        public List<DTOHeroItem> HeroList { get; set; }

        /// <summary>
        /// Searched with Find by CarNo; GetUserCurrentCar falls back to the basic info's car when
        /// no entry matches.
        /// </summary>
        [ProtoMember(2)]
        public List<DTOCarItem> CarList { get; set; }

        [ProtoMember(3)]
        public List<DTOAssetItem> AssetList { get; set; }
    }

    /// <summary>
    /// 人物
    /// </summary>
    [ProtoContract]
    public class DTOHeroItem
    {
        /// <summary>
        /// HeroId is the id sent to Grow; HeroNo is the key for StaticCache's hero config.
        /// </summary>
        [ProtoMember(1)]
        public Guid HeroId { get; set; }

        [ProtoMember(2)]
        public int HeroNo { get; set; }

        [ProtoMember(3)]
        public int HeroLv { get; set; }
    }
}
