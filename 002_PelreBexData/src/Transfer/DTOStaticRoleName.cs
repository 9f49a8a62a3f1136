/*
 * Holds two string lists, FirstNameList and LastNameList, as a plain data object for composing
 * role names.
 */
using System.Collections.Generic;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 随机角色名称库(NameLibrary): 姓 + 名
    /// </summary>
    public class DTOStaticRoleName
    {
        public List<string> FirstNameList { get; set; }

        public List<string> LastNameList { get; set; }
    }
}
