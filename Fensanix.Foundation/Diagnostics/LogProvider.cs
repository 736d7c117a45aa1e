/*
 * Wraps log4net behind the suite's own ILog and can send output to the console by level name.
 * GetLogger gives a new wrapper around the type's log4net logger on each call, and
 * SetConsoleAppender configures the root logger of this assembly's repository.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Fensanix.Foundation.Diagnostics
{
    /// <summary>
    /// Hands out loggers over log4net.
    /// </summary>
    public static class LogProvider
    {
        public static ILog GetLogger(Type type)
        {
            return new Log(LogManager.GetLogger(type));
        }

        /// <summary>
        /// Sends log output of the given level and above to the console; the level is given by its
        /// first letter (D, I, W, E).
        /// </summary>
        public static void SetConsoleAppender(string level)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(LogProvider).Assembly);
            // %logger{1} keeps only the last part of the logger name (the class name for loggers
            // made from a type); %exception adds any passed exception.
            var layout = new PatternLayout("%date{HH:mm:ss} %-5level %logger{1} - %message%newline%exception");
            // log4net components apply their settings only once ActivateOptions runs, so both
            // layout and appender are activated before use.
            layout.ActivateOptions();
            var appender = new ConsoleAppender { Layout = layout };
            appender.ActivateOptions();
            // Each call adds another console appender, so calling twice prints every line twice.
            hierarchy.Root.AddAppender(appender);
            hierarchy.Root.Level = ToLevel(level);
            hierarchy.Configured = true;
        }

        private static Level ToLevel(string level)
        {
            // Only the first letter counts, in any case: "debug" gives Debug, null or empty gives
            // Info, and any other letter, such as 'V', also gives Info.
            switch (string.IsNullOrEmpty(level) ? 'I' : char.ToUpperInvariant(level[0]))
            {
                case 'D': return Level.Debug;
                case 'W': return Level.Warn;
                case 'E': return Level.Error;
                default: return Level.Info;
            }
        }

        /// <summary>
        /// Forwards every call unchanged, so callers never touch log4net types.
        /// </summary>
        private class Log : ILog
        {
            private readonly log4net.ILog m_log;

            public Log(log4net.ILog log)
            {
                m_log = log;
            }

            public bool IsDebugEnabled { get { return m_log.IsDebugEnabled; } }
            public void Debug(object message) { m_log.Debug(message); }
            public void DebugFormat(string format, params object[] args) { m_log.DebugFormat(format, args); }
            public void Info(object message) { m_log.Info(message); }
            public void InfoFormat(string format, params object[] args) { m_log.InfoFormat(format, args); }
            public void Warn(object message) { m_log.Warn(message); }
            public void Warn(object message, Exception exception) { m_log.Warn(message, exception); }
            public void WarnFormat(string format, params object[] args) { m_log.WarnFormat(format, args); }
            public void Error(object message) { m_log.Error(message); }
            public void Error(object message, Exception exception) { m_log.Error(message, exception); }
            public void ErrorFormat(string format, params object[] args) { m_log.ErrorFormat(format, args); }
        }
    }
}
