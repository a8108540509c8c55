/*
 * Sets up NLog on first use of the type with a size- and day-rolled file target under "logs" and a
 * coloured console target, replacing any configuration already set in LogManager.Configuration.
 * AddEventToLog formats each message, sends it to the matching NLog level and then raises
 * EventLogged with an EventLogItem. Details and Debug messages reach NLog only when ShowDetails or
 * ShowDebug is set, but the event is raised in either case.
 */
using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Conditions;
using NLog.Layouts;
using NLog.Targets;

namespace Briretec.Common.Utils
{
    /// <summary>
    /// Class that provides the logger. It logs messages into file and console.
    /// </summary>
    public class MonLogUtils
    {
        private static readonly Logger _logger;

        static MonLogUtils()
        {
            // The logger has an empty name and picks up the configuration assigned at the end of
            // this constructor.
            _logger = LogManager.LogFactory.GetLogger(string.Empty);

            #region Logger's configuration

            var config = new LoggingConfiguration();

            #region File log target

            // The file rolls over when it exceeds 512000 bytes or when a new day begins; archives
            // are numbered by date and then by sequence, and at most 10 of them are kept.
            var fileTarget = new FileTarget
            {
                FileName = Path.Combine(FOLDER, FILE_NAME),
                ArchiveNumbering = ArchiveNumberingMode.DateAndSequence,
                ArchiveAboveSize = MAX_FILE_SIZE,
                ArchiveEvery = FileArchivePeriod.Day,
                MaxArchiveFiles = MAX_ARCHIVE_FILES,
            };
            // The rule covers Debug through Fatal, so Trace messages are written to neither
            // target.
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, fileTarget);
            #endregion

            #region Console log target
            var consoleTarget = new ColoredConsoleTarget();
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, consoleTarget);

            // Only Info, Warn and Error get highlighting rules of their own here; Debug and Fatal
            // have none.
            var white = new ConsoleRowHighlightingRule
            {
                Condition = ConditionParser.ParseExpression("level == LogLevel.Info"),
                ForegroundColor = ConsoleOutputColor.White
            };
            consoleTarget.RowHighlightingRules.Add(white);

            var yellow = new ConsoleRowHighlightingRule
            {
                Condition = ConditionParser.ParseExpression("level == LogLevel.Warn"),
                ForegroundColor = ConsoleOutputColor.Yellow
            };
            consoleTarget.RowHighlightingRules.Add(yellow);

            var red = new ConsoleRowHighlightingRule
            {
                Condition = ConditionParser.ParseExpression("level == LogLevel.Error"),
                ForegroundColor = ConsoleOutputColor.Red
            };
            consoleTarget.RowHighlightingRules.Add(red);

            // This layout applies only to the console; the file target keeps NLog's default
            // layout.
            consoleTarget.Layout = new SimpleLayout("${longdate} ${lowercase:${level}} : ${message}");
            #endregion

            LogManager.Configuration = config;
            #endregion
        }

        #region Console output

        /// <summary>
        /// Writes the lowercased event type and a separator, then switches the console to gray and
        /// writes the item itself.
        /// </summary>
        private static void ConsoleOutputHelper(EventLogItem e)
        {
            Console.Write(e.EventType.ToString().ToLowerInvariant() + " : ");
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.WriteLine(e);
        }

        #endregion

        /// <summary>
        /// Writes a message into the log 
        /// </summary>
        /// <param name="source">Source of the message</param>
        /// <param name="message">The message</param>
        /// <param name="messageType">Message type</param>
        public static void AddEventToLog(string source, string message, MonLogEventType messageType = MonLogEventType.Info)
        {
            // For example, source "Db" and message "ok" are logged as "Db 'ok'".
            var messageStr = string.Format("{0} '{1}'", source, message);
            var eventObj = new EventLogItem(source, message, DateTime.UtcNow, messageType);

            // log it locally
            try
            {
                switch (messageType)
                {
                    case MonLogEventType.Info:
                        _logger.Info(messageStr);
                        break;

                    case MonLogEventType.Warn:
                        _logger.Warn(messageStr);
                        break;

                    case MonLogEventType.Details:
                        // Details messages are written at Info level, but only when ShowDetails is
                        // on.
                        if (ShowDetails)
                        {
                            _logger.Info(messageStr);
                        }
                        break;

                    case MonLogEventType.Fatal:
                        _logger.Fatal(messageStr);
                        break;

                    case MonLogEventType.Error:
                        _logger.Error(messageStr);
                        break;

                    case MonLogEventType.Debug:
                        if (ShowDebug)
                        {
                            _logger.Debug(messageStr);
                        }
                        break;
                }
                // The event is raised for every message type, even when Details or Debug output is
                // suppressed. An exception from NLog or from a handler is swallowed by the catch
                // below, and a handler that throws stops the handlers after it from running.
                RaiseEventLogged(eventObj);
            }
            catch
            {
                // ignored
            }
        }

        public static bool ShowDetails { get; set; }
        public static bool ShowDebug { get; set; }

        public static bool ConsoleOutput { get; set; }

        public const string FILE_NAME = "logfile.txt";
        public const string FOLDER = "logs";
        public const long MAX_FILE_SIZE = 512000; // bytes
        public const int MAX_ARCHIVE_FILES = 10;

        #region Event
        protected static void RaiseEventLogged(EventLogItem args)
        {
            // Handlers run synchronously on the thread that called AddEventToLog.
            EventLogged?.Invoke(args);
        }
        public static event EventLogHandler EventLogged;
        #endregion
    }
}
