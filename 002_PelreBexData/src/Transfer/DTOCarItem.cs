/*
 * Protobuf contract for a car. Current HP is derived on the client from the stored HP and when it
 * was set, regaining n points a minute up to 100.
 */
using System;
using ProtoBuf;

namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 赛车
    /// </summary>
    [ProtoContract]
    public class DTOCarItem
    {
        [ProtoMember(1)]
        public Guid CarId { get; set; }

        [ProtoMember(2)]
        public int CarNo { get; set; }

        /// <summary>
        /// 耐久(0-100),HPTime时的值
        /// </summary>
        [ProtoMember(3)]
        public int HP { get; set; }

        /// <summary>
        /// HP最后设定的时间(服务器时间)
        /// </summary>
        [ProtoMember(4)]
        public DateTime HPTime { get; set; }

        [ProtoMember(5)]
        public int AccSpeedLv { get; set; }

        [ProtoMember(6)]
        public int MaxSpeedLv { get; set; }

        [ProtoMember(7)]
        public int MaxDistanceLv { get; set; }

        // HP自HPTime起每分钟恢复n点,最多100
        /// <summary>
        /// 当前耐久
        /// </summary>
        public int RealHP4Unity(DateTime now, int n)
        {
            if (HP >= 100)
            {
                return 100;
            }
            // Elapsed time is clamped to 0 when now is before HPTime. For example, HP 40, n 2 and
            // 90 s give floor(180/60) = 3, so 43.
            var seconds = Math.Max(0, (now - HPTime).TotalSeconds);
            return (int)Math.Min(100, HP + Math.Floor(seconds * n / 60));
        }

        /// <summary>
        /// 耐久恢复满还需的秒数
        /// </summary>
        public int HPCDSeconds(DateTime now, int n)
        {
            if (n <= 0 || RealHP4Unity(now, n) >= 100)
            {
                return 0;
            }
            var seconds = Math.Max(0, (now - HPTime).TotalSeconds);
            // For example, HP 40 with n 2 takes 60 × 60 / 2 = 1800 s to reach 100; 90 s after
            // HPTime that leaves 1710.
            return (int)Math.Ceiling((100 - HP) * 60.0 / n - seconds);
        }
    }
}
