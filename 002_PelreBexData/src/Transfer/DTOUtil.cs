/*
 * Wraps an integer message code, with an optional payload, in DTORig or DTORig<T> envelopes and
 * turns them into protobuf bytes and back through one shared RuntimeTypeModel. ToBytes and
 * FromBytes both call Prepare first, which registers each closed DTORig<T> with the model the
 * first time it is seen.
 */
using System;
using System.IO;
using ProtoBuf.Meta;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 数据对象工具(protobuf)
    /// </summary>
    public static class DTOUtil
    {
        /// <summary>
        /// Shared by every call; Prepare adds DTORig&lt;T&gt; types to it lazily, so it grows as
        /// new payload types are used.
        /// </summary>
        private static readonly RuntimeTypeModel s_model = RuntimeTypeModel.Create();

        public static DTORig CreateCode(EnumMessageCode code)
        {
            return new DTORig { MsgCode = (int)code };
        }

        public static DTORig<T> CreateDTO<T>(EnumMessageCode code, T data) where T : DTOBase
        {
            return new DTORig<T> { MsgCode = (int)code, Data = data };
        }

        public static DTORig CreateDTOFromBytes(byte[] bytes)
        {
            return FromBytes<DTORig>(bytes);
        }

        public static DTORig<T> CreateDTOFromBytes<T>(byte[] bytes) where T : DTOBase
        {
            return FromBytes<DTORig<T>>(bytes);
        }

        public static byte[] ToBytes<T>(T value)
        {
            // A null value falls back to T; otherwise the runtime type is prepared, so a DTORig<T>
            // passed in as a base type still gets registered.
            Prepare(value == null ? typeof(T) : value.GetType());
            using (var ms = new MemoryStream())
            {
                s_model.Serialize(ms, (object)value);
                return ms.ToArray();
            }
        }

        public static T FromBytes<T>(byte[] bytes)
        {
            Prepare(typeof(T));
            using (var ms = new MemoryStream(bytes))
            {
                // Passing null as the existing instance makes the model create a new T.
                return (T)s_model.Deserialize(ms, null, typeof(T));
            }
        }

        // DTORig<T>不作为DTORig的子类型登记, 而是单独登记: 1,2与DTORig相同, 3为Data
        private static void Prepare(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DTORig<>))
            {
                // The check and the Add share one lock, so two threads preparing the same type
                // cannot both add it.
                lock (s_model)
                {
                    if (!s_model.IsDefined(type))
                    {
                        // With false, members are not taken from attributes: only these three
                        // named members are serialized.
                        s_model.Add(type, false).Add(1, "MsgCode").Add(2, "LocalState").Add(3, "Data");
                    }
                }
            }
        }
    }
}
