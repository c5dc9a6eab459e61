using System;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The SmvTimestampProvider is a static helper class that is able to slice and dice a
    /// positive integer in two different ways.  One is to convert a number which represents
    /// a scheduled time in days, hours and minutess into a human readable format.
    /// The second is to convert a number, which represents the time since a previous event 
    /// in days, hours and minutes into a human readable format.
    /// </summary>
    public static class SmvTimestampProvider
    {
        /// <summary>
        /// Returns a user friendly time span description string for the specified scheduling timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp to convert.</param>
        /// <returns>A user friendly time span description string</returns>
        public static string GetFriendlyScheduleTime(string timestamp)
        {
            // The input must be whole seconds within the uint range. Anything else, such as a
            // negative or decimal value, null or empty text, is returned unchanged.
            if (uint.TryParse(timestamp, out uint result))
            {
                TimeSpan time = TimeSpan.FromSeconds(result);

                // A span of one day or more shows whole days rounded up: 90000 s (1 d 1 h) gives 2
                // days. Under one minute, including 0, shows 0 d, 0 h, 1 m. Otherwise the parts
                // are truncated: 3700 s gives 0 d, 1 h, 1 m.
                return time.Days > 0
                    ? $"{Math.Ceiling(time.TotalDays)} {ResourceManager.FindString("STR_Days")}"
                    : time.TotalMinutes < 1
                    ? $"{0} {ResourceManager.FindString("d")}, {0} {ResourceManager.FindString("h")}, {1} {ResourceManager.FindString("m")}"
                    : $"{time.Days} {ResourceManager.FindString("d")}, {time.Hours} {ResourceManager.FindString("h")}, {time.Minutes} {ResourceManager.FindString("m")}";
            }
            else
            {
                return timestamp;
            }
        }

        /// <summary>
        /// Returns a user friendly time span description string for the specified timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp to convert.</param>
        /// <returns>A user friendly time span description string</returns>
        public static string GetFriendlyElapsedTime(DateTime timestamp)
        {
            // The span is measured against local time, so the timestamp must be local time as
            // well.
            TimeSpan time = DateTime.Now - timestamp;

            // MinValue and MaxValue both mean unknown. A future timestamp gives a negative span
            // below one minute, so it also shows 0 d, 0 h, 1 m.
            return timestamp == DateTime.MaxValue || timestamp == DateTime.MinValue
                ? ResourceManager.FindString("STR_Unknown")
                : time.TotalMinutes < 1
                ? $"{0} {ResourceManager.FindString("d")}, {0} {ResourceManager.FindString("h")}, {1} {ResourceManager.FindString("m")}"
                : $"{time.Days} {ResourceManager.FindString("d")}, {time.Hours} {ResourceManager.FindString("h")}, {time.Minutes} {ResourceManager.FindString("m")}";
        }
    }
}
