/*
 * Converts a DateTime to local time and formats it with the current culture's long date pattern,
 * then cuts the weekday name out of that text.
 */
using System;

namespace Quaneren.Security
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// Gets the date in a human readable format, without the weekday name.
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string LocalDateString(this DateTime dt)
        {
            DateTime dtLocal = dt.ToLocalTime();
            string dateStr = dtLocal.ToString("D");
            string day = dtLocal.ToString("dddd");
            // If the culture's long date has no weekday name, index is -1 and the formatted string
            // is returned unchanged.
            int index = dateStr.IndexOf(day, StringComparison.CurrentCulture);
            if (index >= 0)
            {
                int offSet = day.Length + index;
                // Skips the separators after the weekday, such as a comma and a space, so the
                // result resumes at the next letter or digit; the loop also stops at the end of
                // the string.
                while (offSet < dateStr.Length && !char.IsLetterOrDigit(dateStr[offSet]))
                    offSet++;
                dateStr = dateStr.Substring(0, index) + dateStr.Substring(offSet, dateStr.Length - offSet);
            }
            return dateStr;
        }
    }
}
