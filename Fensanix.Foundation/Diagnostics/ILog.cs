/*
 * Declares the logging calls the suite makes at debug, info, warn and error levels, as a plain
 * message or a format string, with an exception overload for warn and error; IsDebugEnabled lets
 * callers skip building debug text.
 */
using System;

namespace Fensanix.Foundation.Diagnostics
{
    /// <summary>
    /// The logger the suite writes to.
    /// </summary>
    public interface ILog
    {
        bool IsDebugEnabled { get; }
        void Debug(object message);
        void DebugFormat(string format, params object[] args);
        void Info(object message);
        void InfoFormat(string format, params object[] args);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormat(string format, params object[] args);
        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, params object[] args);
    }
}
