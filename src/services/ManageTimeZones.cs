/*
 * Returns the current instant converted to the time zone with id 'W. Europe Standard Time', as a
 * DateTime whose Kind is Unspecified.
 */
using System;
namespace MenuOnlineFendanix.services
{
    public static class ManageTimeZones
    {
        public static DateTime GetCurrentTime()
        {
            DateTimeOffset localServerTime = DateTimeOffset.Now;
            TimeZoneInfo germanyTimeZone = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
            var germanyNow = TimeZoneInfo.ConvertTime(localServerTime, germanyTimeZone);

            return germanyNow.DateTime;
        }
    }
}
