/*
 * Holds a single logger instance shared across the whole process.
 */
namespace ErrorLogging
{
    public static class DLog
    {
        public static readonly DLogger Logger = new DLogger();
    }
}
