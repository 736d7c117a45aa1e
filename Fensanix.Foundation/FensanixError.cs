namespace Fensanix.Foundation
{
    /// <summary>
    /// An error with the unique code under which it was logged.
    /// </summary>
    public class FensanixError
    {
        public FensanixError(int errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        public int ErrorCode { get; private set; }

        public string Message { get; private set; }
    }
}
