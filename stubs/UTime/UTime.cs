/*
 * Stand-in for the UTime network-time plugin; no time server is asked. GetUtcTimeAsync answers at
 * the next frame from this machine's UTC clock, or from the setting UTIME_NOW (an environment
 * variable holding an ISO-8601 date-time) when it is set; a UTIME_NOW that is not a date-time
 * answers a failure.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Assets.UTime
{
    public static class UTime
    {
        public static void GetUtcTimeAsync(Action<bool, string, DateTime> callback)
        {
            string setting = System.Environment.GetEnvironmentVariable("UTIME_NOW");
            DateTime now = DateTime.UtcNow;
            bool success = string.IsNullOrEmpty(setting)
                || DateTime.TryParse(setting, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out now);
            string error = success ? null : "UTIME_NOW is not a date-time: " + setting;
            Engine.Post(() => callback(success, error, now));
        }
    }
}
