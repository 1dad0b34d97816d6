/*
 * Checks whether a time of day falls inside a window that may span midnight.
 */
using System;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class DateTimeExtensions
    {
        public static bool IsBetween(this DateTime now, TimeSpan start, TimeSpan end)
        {
            var time = now.TimeOfDay;

            if (start <= end)
            {
                return time >= start
                    && time <= end;
            }
            else
            {
                // A start later than the end means the window crosses midnight. For 22:00 to
                // 06:00, the times 23:30 and 05:00 pass and 12:00 fails. Both bounds are
                // inclusive.
                return time >= start
                    || time <= end;
            }
        }
    }
}
