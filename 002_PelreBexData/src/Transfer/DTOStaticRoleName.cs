using System.Collections.Generic;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 随机角色名称库(NameLibrary): 姓 + 名
    /// </summary>
    [ProtoContract]
    public class DTOStaticRoleName
    {
        [ProtoMember(1)]
        public List<string> FirstNameList { get; set; }

        [ProtoMember(2)]
        public List<string> LastNameList { get; set; }
    }
}
