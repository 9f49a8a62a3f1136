using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 数据对象基类(无字段,不参与序列化)
    /// </summary>
    public abstract class DTOBase
    {
    }

    /// <summary>
    /// 响应外壳: 消息编码 + 本地状态
    /// </summary>
    [ProtoContract]
    public class DTORig
    {
        /// <summary>
        /// 消息编码(EnumMessageCode)
        /// </summary>
        [ProtoMember(1)]
        public int MsgCode { get; set; }

        /// <summary>
        /// 附加说明(如客户端网络错误)
        /// </summary>
        [ProtoMember(2)]
        public string LocalState { get; set; }
    }

    /// <summary>
    /// 带数据的响应外壳(与DTORig同字段号,数据为3号字段,见DTOUtil)
    /// </summary>
    public class DTORig<T> : DTORig where T : DTOBase
    {
        public T Data { get; set; }
    }
}
