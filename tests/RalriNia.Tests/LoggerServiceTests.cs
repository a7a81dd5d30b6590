/*
 * Checks that errors logged through LoggerService land in the logs folder and that logging still
 * works after NLog is shut down. Each test gets its own TempFolder, which points
 * LoggerService.LogsFolder at its logs folder; ReadLogs shuts NLog down so the files are complete,
 * then reads them.
 */
using NLog;
using RalriNia.Controller.Services;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RalriNia.Tests
{
    public sealed class LoggerServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test writes to a folder of its own, which
        /// Dispose removes.
        /// </summary>
        private readonly TempFolder temp = new TempFolder();
        public void Dispose()
        {
            temp.Dispose();
        }

        /// <summary>
        /// Closes the log files, as the About page does before zipping them, and reads them.
        /// </summary>
        private string ReadLogs()
        {
            LogManager.Shutdown();
            // All files in the folder are joined, whatever their names.
            return string.Concat(Directory.GetFiles(LoggerService.LogsFolder).Select(File.ReadAllText));
        }

        [Fact]
        public void ErrorLandsInTheLogsFolder()
        {
            LoggerService.LogError(new InvalidOperationException("database is locked"), "Error clearing history");

            string log = ReadLogs();

            Assert.Contains("Error clearing history", log);
            Assert.Contains("System.InvalidOperationException: database is locked", log);
        }

        [Fact]
        public void LoggingWorksAfterTheAboutPageShutsNLogDown()
        {
            // Repeats the About page's sequence: log, flush, shut down, then reconfigure the
            // existing loggers.
            LoggerService.LogInfo("before the archive");
            LogManager.Flush();
            LogManager.Shutdown();
            LogManager.ReconfigExistingLoggers();

            // This entry is written after the shutdown and must still reach a file.
            LoggerService.LogError("after the archive");

            Assert.Contains("after the archive", ReadLogs());
        }
    }
}
