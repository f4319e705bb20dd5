using System;


namespace CoreLibrary.Utils
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Convert timestamp to local datetime
        /// </summary>
        public static DateTime TimestampToDatetime(long timestamp)
        {
            // Seconds since the Unix epoch in UTC, converted to the device's local time.
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).DateTime.ToLocalTime();
        }

        /// <summary>
        /// Convert datetime to timestamp, datetime must be in local time
        /// </summary>
        public static long DatetimeToTimestamp(DateTime datetime)
        {
            // DateTimeOffset treats Unspecified kind as local time, so a value with no kind
            // is not shifted before conversion.
            var dto = new DateTimeOffset(datetime);
            return dto.ToUnixTimeSeconds();
        }
    }
}
