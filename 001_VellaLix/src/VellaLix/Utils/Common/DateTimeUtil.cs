/*
 * Converts between millisecond timestamps counted from 1970-01-01 and DateTime, reading UTC now
 * and returning local time.
 */
using System;

namespace VellaLix.Utils.Common
{
    public class DateTimeUtil
    {
        public static DateTime Get1970DateTime()
        {
            DateTime lDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return lDate;
        }

        public static long CurrentTimeStamp()
        {
            // A tick is 100 ns, so dividing the tick difference by 10000 yields whole
            // milliseconds.
            return (long)(DateTime.UtcNow.Ticks - Get1970DateTime().Ticks)/10000;
        }

        public static DateTime TimeStamp2LocalTime(long timeStamp)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(new DateTime(timeStamp*10000+Get1970DateTime().Ticks), TimeZoneInfo.Local);
        }
    }
}
