/*
 * Sets up log4net in code on first use, with a rolling file appender at LogFile, and hands out one
 * logger for the whole program. LogException writes an exception's message and stack trace at
 * error level.
 */
using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Evdania.Kostra.Common
{
    /// <summary>
    /// Protokoll des Programms (log4net), geschrieben in eine Datei im lokalen Anwendungsdatenordner.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Pfad der Protokolldatei
        /// </summary>
        public static string LogFile { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evdania", "ALVORIO 2020", "alvorio.log");

        /// <summary>
        /// Initialised together with the class, so the configuration is in place before the first
        /// message is written.
        /// </summary>
        public static ILog Log { get; } = CreateLog();

        private static ILog CreateLog()
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Logger).Assembly);
            // If the repository is already configured, for example from a configuration file, no
            // appender is added.
            if (!hierarchy.Configured)
            {
                var layout = new PatternLayout("%date %-5level %message%newline%exception");
                // ActivateOptions must run on the layout and on the appender after their
                // properties are set and before they are used.
                layout.ActivateOptions();
                // The file grows to 5 MB before it is rolled over, and up to three older files are
                // kept.
                var appender = new RollingFileAppender
                {
                    File = LogFile,
                    AppendToFile = true,
                    MaxSizeRollBackups = 3,
                    MaximumFileSize = "5MB",
                    Layout = layout
                };
                appender.ActivateOptions();
                hierarchy.Root.AddAppender(appender);
                hierarchy.Configured = true;
            }
            return LogManager.GetLogger(typeof(Logger));
        }

        public static void LogException(Exception ex)
        {
            Log.Error(ex.Message, ex);
        }
    }
}
