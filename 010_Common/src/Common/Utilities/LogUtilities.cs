using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Common.Utilities
{
    /// <summary>
    /// The app's log (NLog): a rolling file in the app's data folder and the console.
    /// </summary>
    public static class LogUtilities
    {
        public static string LogFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Logs");

        public static string LogFilePath => Path.Combine(LogFolder, "app.log");

        /// <summary>
        /// Sets up the log targets; called once when the app starts.
        /// </summary>
        public static void SetupLogging()
        {
            var config = new LoggingConfiguration();
            var layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}";

            var file = new FileTarget("file")
            {
                FileName = LogFilePath,
                Layout = layout,
                ArchiveAboveSize = 1024 * 1024,
                MaxArchiveFiles = 2,
            };
            var console = new ConsoleTarget("console") { Layout = layout };

            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            config.AddRule(LogLevel.Warn, LogLevel.Fatal, console);
            LogManager.Configuration = config;
        }

        public static Logger GetLogger<T>(string name = null)
        {
            return LogManager.GetLogger(string.IsNullOrEmpty(name) ? typeof(T).Name : typeof(T).Name + "." + name);
        }
    }
}
