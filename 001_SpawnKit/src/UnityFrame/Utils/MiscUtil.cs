/*
 * Time helpers: the server's current time, a 14-character timestamp, and whole seconds since the
 * fixed base time.
 */
using System;

namespace UnityFrame.Utils
{
    public static class MiscUtil
    {
        private static readonly DateTime BASETime4Sys = new DateTime(2000, 1, 1);

        public static DateTime GetServerNowTime()
        {
            return DataHolder.GetServerTime();
        }

        public static string FormatTimeStringChar14(DateTime dt)
        {
            return dt.ToString("yyyyMMddHHmmss");
        }

        public static long DateTime2SysTS(DateTime dt)
        {
            // Convert.ToInt64 rounds halves to even, so 90.5 seconds after BASETime4Sys gives 90
            // and 91.5 gives 92. Times before the base give negative values.
            return Convert.ToInt64(dt.Subtract(BASETime4Sys).TotalSeconds);
        }
    }
}
