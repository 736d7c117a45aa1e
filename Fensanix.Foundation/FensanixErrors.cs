/*
 * Creates errors logged under fixed numeric codes: each specific factory passes its code and
 * message template to CreateError, which formats the message, logs it as "[code] message" and
 * returns it as an error.
 */
using System.Globalization;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation
{
    /// <summary>
    /// Each error is logged with a unique code, so log entries can be matched to their cause.
    /// </summary>
    public static class FensanixErrors
    {
        public static FensanixError CreateError(ILog log, int code, string format, params object[] args)
        {
            // With no arguments the format is used as it is, so braces in a plain message are not
            // read as placeholders.
            string message = (args == null || args.Length == 0) ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            log.ErrorFormat("[{0}] {1}", code, message);
            return new FensanixError(code, message);
        }

        public static FensanixError FileNotFound(ILog log, string filePath)
        {
            return CreateError(log, 10000, "The file '{0}' was not found.", filePath);
        }

        public static FensanixError NotEnoughStockToPerformIssue(ILog log, string itemCode, string locationCode, double? quantityNeeded, double? quantityAvailable)
        {
            // A null quantity formats as empty text, e.g. "needed , available 5".
            return CreateError(log, 10001, "There is not enough stock of '{0}' to perform the issue (location '{1}', needed {2}, available {3}).", itemCode, locationCode, quantityNeeded, quantityAvailable);
        }
    }
}
