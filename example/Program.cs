/*
 * Throws an exception wrapped in a second one, catches the outer one and logs it as one JSON line
 * built from a DLogMessage whose Exception field holds the flattened chain. It then writes a
 * Verbose line that the default threshold drops, closes the logger and prints where the month's
 * log file lies.
 */
using System;
using System.IO;

namespace ErrorLogging.Example
{
    /// <summary>
    /// Does what a calling program does: logs a caught exception as one JSON line.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            try
            {
                try
                {
                    throw new InvalidOperationException("Stock record not found");
                }
                catch (Exception inner)
                {
                    // The caught exception becomes InnerException, so the logged chain holds two
                    // entries, outer first.
                    throw new ApplicationException("Saving the order failed", inner);
                }
            }
            catch (Exception ex)
            {
                var msg = new DLogMessage()
                {
                    TimeStamp = DateTime.Now.ToString("o"),
                    EventLevel = DLogEventLevel.Error,
                    ComputerName = Environment.MachineName,
                    WindowsUser = Environment.UserName,
                    Message = "Order could not be saved",
                    Exception = ex.ToDLogExceptionList(),
                    User = new DLogUser() { Email = "clerk@example.com", Name = "Clerk", UserProfile = "Sales" },
                    Order = new DLogOrder() { id = 1042, Reference = "SO-1042", Date = "2026-12-13" },
                    OrderItem = new DLogOrderItem() { id = 7, Reference = "SO-1042-1", Name = "Desk lamp", EanCode = "5901234123457", Quantity = 2 },
                };
                // The level passed here is the message's own, so the threshold check and the level
                // named in the JSON agree.
                DLog.Logger.Write(msg.EventLevel, msg.ToJsonStr());
            }

            DLog.Logger.Write(DLogEventLevel.Verbose, "Verbose: dropped by the default Debug threshold");
            DLog.Logger.CloseAndFlush();

            Console.WriteLine("Logged to " + Path.GetFullPath("logs/DesktopCMS-" + DateTime.Now.ToString("yyyyMM") + ".log"));
        }
    }
}
