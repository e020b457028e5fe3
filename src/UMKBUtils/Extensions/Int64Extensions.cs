/*
 * Turns Unix epoch milliseconds into a UTC DateTime, reversing ToInt64 down to the millisecond.
 */
using System;
namespace UMKBUtils.Extensions
{
    public static class Int64Extensions 
    {
        public static DateTime ToDateTime(this long unixMilliseconds)
            => DateTimeOffset.FromUnixTimeMilliseconds(unixMilliseconds).UtcDateTime;
    }
}
