/*
 * Holds single-dash command-line switches for a synopsis run: start date, end date, output file,
 * and ranges of a day, week, month, quarter or year counted from today.
 */
namespace Quaneren.Common.UI.Synopsis
{
    public static class SynopsisCommandLineHelper
    {
        public const string StartDateArgument = "-s";
        public const string EndDateArgument = "-e";
        public const string OutputFileArgument = "-o";
        public const string DayFromTodayArgument = "-d";
        public const string WeekFromTodayArgument = "-w";
        public const string MonthFromTodayArgument = "-m";
        public const string QuarterFromTodayArgument = "-q";
        public const string YearFromTodayArgument = "-y";
    }
}
