/*
 * Login and role-creation replies carry the session user item and the role list. Z01_DTOLogin adds
 * a suggested name for when the chosen one is taken. A role's OnHeroNo and OnCarNo are the numbers
 * DataHolder uses to find the active hero and car in the detail lists.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 登录结果
    /// </summary>
    [ProtoContract]
    public class DTOLogin : DTOBase
    {
        [ProtoMember(1)]
        public DTOUserItem User { get; set; }

        [ProtoMember(2)]
        public List<DTORoleItem> RoleList { get; set; }
    }

    /// <summary>
    /// 创建角色结果(重名时带推荐名称)
    /// </summary>
    [ProtoContract]
    public class Z01_DTOLogin : DTOBase
    {
        /// <summary>
        /// Uses the same field numbers 1 and 2 as DTOLogin, so those fields decode the same way
        /// into either type.
        /// </summary>
        [ProtoMember(1)]
        public DTOUserItem User { get; set; }

        [ProtoMember(2)]
        public List<DTORoleItem> RoleList { get; set; }

        /// <summary>
        /// 推荐名称
        /// </summary>
        [ProtoMember(3)]
        public string HintName { get; set; }
    }

    /// <summary>
    /// 用户会话
    /// </summary>
    [ProtoContract]
    public class DTOUserItem
    {
        [ProtoMember(1)]
        public string token { get; set; }

        [ProtoMember(2)]
        public string sid { get; set; }

        [ProtoMember(3)]
        public string auth { get; set; }
    }

    /// <summary>
    /// 角色
    /// </summary>
    [ProtoContract]
    public class DTORoleItem
    {
        [ProtoMember(1)]
        public Guid rid { get; set; }

        [ProtoMember(2)]
        public string rname { get; set; }

        /// <summary>
        /// 出战人物编号
        /// </summary>
        [ProtoMember(3)]
        public int OnHeroNo { get; set; }

        /// <summary>
        /// 出战赛车编号
        /// </summary>
        [ProtoMember(4)]
        public int OnCarNo { get; set; }
    }
}
