/*
 * Turns a time into a fourteen-digit UTC stamp, year through second.
 */
using System;

namespace SolnoRix.Utility
{
    public static class DateUtility
    {
        public static string GetUtcDateStamp(DateTime date)
        {
            return date.ToUniversalTime().ToString("yyyyMMddHHmmss");
        }
    }
}
