using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.IO;

namespace RalriNia.Controller.Services
{
    /// <summary>
    /// Writes the program's log through NLog into daily files in the logs folder beside the
    /// program, the folder that the About page zips. Logging never throws into the caller.
    /// </summary>
    public static class LoggerService
    {
        private static readonly object configLock = new object();
        private static readonly Logger logger = LogManager.GetLogger("RalriNia");
        private static string logsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");

        /// <summary>
        /// The folder of the log files; setting it drops the NLog configuration so the next entry
        /// goes there.
        /// </summary>
        public static string LogsFolder
        {
            get => logsFolder;
            set
            {
                lock (configLock)
                {
                    logsFolder = value;
                    LogManager.Configuration = null;
                }
            }
        }

        public static void LogError(Exception ex, string message)
        {
            Write(LogLevel.Error, ex, message);
        }

        public static void LogError(string message)
        {
            Write(LogLevel.Error, null, message);
        }

        public static void LogInfo(string message)
        {
            Write(LogLevel.Info, null, message);
        }

        private static void Write(LogLevel level, Exception ex, string message)
        {
            try
            {
                EnsureConfigured();
                logger.Log(level, ex, message);
            }
            catch
            {
                // A failure to log must not break the caller.
            }
        }

        /// <summary>
        /// Configures NLog when it has no configuration: at first use, and again after
        /// LogManager.Shutdown (the About page shuts it down to zip the files).
        /// </summary>
        private static void EnsureConfigured()
        {
            lock (configLock)
            {
                if (LogManager.Configuration != null)
                    return;

                var fileTarget = new FileTarget("logfile")
                {
                    FileName = Path.Combine(logsFolder, "${shortdate}.log"),
                    Layout = "${longdate} ${level:uppercase=true} ${message}${onexception:${newline}${exception:format=tostring}}"
                };
                var config = new LoggingConfiguration();
                config.AddRule(LogLevel.Info, LogLevel.Fatal, fileTarget);
                LogManager.Configuration = config;
            }
        }
    }
}
