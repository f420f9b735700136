/*
 * Appends log lines to a monthly file under a relative logs folder and drops messages below a
 * settable level. The constructor creates the folder and the file. Each Write then takes a
 * machine-wide named mutex, so concurrent processes of the same user append whole lines in turn.
 */
using System;
using System.IO;
using System.Threading;

namespace ErrorLogging
{
    public class DLogger
    {
        /// <summary>
        /// The month is fixed once, when the instance is built, so a long-running process keeps
        /// writing to its starting month's file.
        /// </summary>
        private string logPath = "logs/DesktopCMS-" + DateTime.Now.ToString("yyyyMM") + ".log";
        private DLogEventLevel eventLevel = DLogEventLevel.Debug;

        public DLogger()
        {
            Init();
        }
        public void Init()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(logPath));
            if (!File.Exists(logPath)) { File.Create(logPath).Dispose(); }
        }

        public void Write(DLogEventLevel level, string messageTemplate)
        {
            // The default Debug threshold drops only Verbose messages.
            if (level < eventLevel)
            {
                return;
            }
           
            using (Mutex mutex = new Mutex(false, Environment.MachineName + "-" + Environment.UserName))
            {
                mutex.WaitOne();
                try
                {
                    File.AppendAllText(logPath, messageTemplate);
                    File.AppendAllText(logPath, "\n");
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
          
        }

        public void CloseAndFlush()
        {

        }
        public void SetEventLogger(DLogEventLevel e)
        {
            eventLevel = e;
        }
        public DLogEventLevel GetEventLogger()
        {
            return eventLevel;
        }
    }
}
