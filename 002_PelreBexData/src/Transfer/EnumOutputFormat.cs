using System;

namespace PelreBex.Data.Transfer
{
    [Serializable]
    public enum EnumOutputFormat
    {
        /// <summary>
        /// protobuf
        /// </summary>
        proto = 0,

        /// <summary>
        /// json
        /// </summary>
        json = 1
    }
}
