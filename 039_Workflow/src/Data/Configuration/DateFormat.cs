namespace Workflow.Data.Configuration
{
    /// <summary>
    /// How the date tag is written into output file names.
    /// </summary>
    public enum DateFormat
    {
        MonthDay,
        MonthDayTime,
        MonthDayTimeSeconds,
        YearMonthDay,
        YearMonthDayTime,
        YearMonthDayTimeSeconds
    }
}
