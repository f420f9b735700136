/*
 * Checks the shared DLog.Logger against the month log file under the working folder. One test
 * appends from four threads and then through a file held with no sharing, and another raises and
 * restores the level threshold. The last two check the JSON keys ToJsonStr writes and the order
 * ToDLogExceptionList gives an exception chain. Tests that read the file look only for their own
 * lines, since earlier tests may already have written to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ErrorLogging.Tests
{
    /// <summary>
    /// One class, so the tests never run in parallel against the one process-wide logger, whose
    /// path is relative to the working folder: all of them run in one fresh temporary folder.
    /// </summary>
    public class DLogTests
    {
        private static readonly string LogPath = Path.Combine("logs", "DesktopCMS-" + DateTime.Now.ToString("yyyyMM") + ".log");

        static DLogTests()
        {
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        }

        [Fact]
        public void WriteCreatesMonthFileAndAppendsWholeLines()
        {
            var logger = DLog.Logger;
            // Taking the logger alone creates the file, before any write.
            Assert.True(File.Exists(LogPath));

            var before = File.ReadAllText(LogPath);
            logger.Write(DLogEventLevel.Information, "first");
            logger.Write(DLogEventLevel.Error, "second");
            // Each Write appends the text and a single newline, with no level or time added.
            Assert.Equal(before + "first\nsecond\n", File.ReadAllText(LogPath));

            var texts = Enumerable.Range(0, 2000).Select(i => "line " + i + new string('x', 100)).ToList();
            var threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                // Thread t takes indices t, t+4, t+8 and so on, so thread 1 writes 1, 5, 9, and
                // the four threads cover all 2000 texts once each.
                for (int i = t; i < texts.Count; i += 4)
                {
                    logger.Write(DLogEventLevel.Information, texts[i]);
                }
            })).ToList();
            threads.ForEach(thread => thread.Start());
            threads.ForEach(thread => thread.Join());
            var lines = File.ReadAllLines(LogPath);
            foreach (var t in texts)
            {
                // There must be exactly one whole line per text: none may be split, merged with
                // another or written twice.
                Assert.Single(lines, t);
            }

            // A failed append, here on a file locked by another program, must still release the
            // mutex, or the next writer finds it abandoned once the thread ends. The open handle
            // stands for another process, which keeps the named mutex alive.
            using (new Mutex(false, Environment.MachineName + "-" + Environment.UserName))
            {
                Exception failure = null;
                var locked = new Thread(() =>
                {
                    // FileShare.None makes the logger's append fail while this stream is open.
                    using (new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        failure = Record.Exception(() => logger.Write(DLogEventLevel.Error, "locked"));
                    }
                });
                locked.Start();
                locked.Join();
                Assert.IsAssignableFrom<IOException>(failure);
                // Written on this thread once the locking thread has ended and its stream is
                // closed.
                logger.Write(DLogEventLevel.Error, "after the lock");
            }
            Assert.Equal("after the lock", File.ReadAllLines(LogPath).Last());
        }

        [Fact]
        public void WritesBelowThresholdAreDropped()
        {
            try
            {
                DLog.Logger.Write(DLogEventLevel.Verbose, "default-verbose");
                DLog.Logger.Write(DLogEventLevel.Debug, "default-debug");

                // Raising the threshold to Warning drops Information, which passed under the
                // default Debug.
                DLog.Logger.SetEventLogger(DLogEventLevel.Warning);
                Assert.Equal(DLogEventLevel.Warning, DLog.Logger.GetEventLogger());
                DLog.Logger.Write(DLogEventLevel.Information, "warning-information");
                DLog.Logger.Write(DLogEventLevel.Warning, "warning-warning");
            }
            finally
            {
                // Restores the default so other tests on the shared logger keep seeing Debug
                // writes.
                DLog.Logger.SetEventLogger(DLogEventLevel.Debug);
            }

            var lines = File.ReadAllLines(LogPath);
            Assert.DoesNotContain("default-verbose", lines);
            Assert.Contains("default-debug", lines);
            Assert.DoesNotContain("warning-information", lines);
            Assert.Contains("warning-warning", lines);
        }

        [Fact]
        public void ToJsonStrUsesAttributeKeysAndLevelName()
        {
            var msg = new DLogMessage()
            {
                EventLevel = DLogEventLevel.Error,
                User = new DLogUser() { Email = "a@b.c" },
                Order = new DLogOrder() { id = 12, Reference = "SO-12" },
                OrderItem = new DLogOrderItem() { id = 34 },
            };

            var json = msg.ToJsonStr();
            var parsed = JObject.Parse(json);
            // The level is written as its name, and the key, colon and value with no space between
            // show compact output.
            Assert.Contains("\"EventLevel\":\"Error\"", json);
            Assert.Equal("a@b.c", (string)parsed["User"]["email"]);
            Assert.Equal(12, (long)parsed["Order"]["OrderId"]);
            // Keys come from attributes on the order types, not property names, and must match
            // exactly, trailing space included.
            Assert.Equal("SO-12", (string)parsed["Order"]["reference "]);
            Assert.Equal(34, (long)parsed["OrderItem"]["OrderItemId"]);
        }

        [Fact]
        public void ToDLogExceptionListIsOuterFirstAndStopsAtEmptyMessage()
        {
            var nested = new Exception("outer", new Exception("middle", new Exception("inner")));
            Assert.Equal(new[] { "outer", "middle", "inner" }, nested.ToDLogExceptionList().Select(e => e.Message));

            var cut = new Exception("outer", new Exception("", new Exception("below")));
            // An empty Message ends the list, so neither that exception nor the one below it
            // appears.
            Assert.Equal(new[] { "outer" }, cut.ToDLogExceptionList().Select(e => e.Message));
        }
    }
}
