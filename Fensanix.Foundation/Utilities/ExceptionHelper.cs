using System;
using System.Globalization;
using System.Text;

namespace Fensanix.Foundation.Utilities
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Formats an exception with its inner exceptions, each with type, message and stack trace.
        /// </summary>
        public static string Format(Exception exception, CultureInfo cultureInfo)
        {
            var text = new StringBuilder();
            for (Exception ex = exception; ex != null; ex = ex.InnerException)
            {
                if (ex != exception) text.AppendLine("---> Inner exception:");
                text.AppendFormat(cultureInfo, "{0}: {1}", ex.GetType().FullName, ex.Message).AppendLine();
                if (ex.StackTrace != null) text.AppendLine(ex.StackTrace);
            }
            return text.ToString();
        }
    }
}
