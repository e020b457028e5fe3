/*
 * Gives Unix milliseconds, treating the value as UTC whatever its Kind, so local times are not
 * shifted.
 */
using System;
namespace UMKBUtils.Extensions
{
    public static class DateTimeExtensions 
    {
        public static long ToInt64(this DateTime dateTime)
            => new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
    }
}
