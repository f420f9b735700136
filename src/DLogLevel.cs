/*
 * Level and rolling-period enumerations for the logging classes.
 */
namespace ErrorLogging
{
    public enum DRollingInterval
    {
        Infinite = 0,
        Year = 1,
        Month = 2,
        Day = 3,
        Hour = 4,
        Minute = 5
    }

    /// <summary>
    /// DLogger compares these numerically and drops any level below its threshold.
    /// </summary>
    public enum DLogEventLevel
    {
        Verbose = 0,
        Debug = 1,
        Information = 2,
        Warning = 3,
        Error = 4,
        Fatal = 5
    }
}
