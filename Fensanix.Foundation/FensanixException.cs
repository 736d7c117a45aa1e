using System;

namespace Fensanix.Foundation
{
    /// <summary>
    /// The exception of the suite; carries the logged error when it was raised from one.
    /// </summary>
    [Serializable]
    public class FensanixException : Exception
    {
        public FensanixException(FensanixError error)
            : base(error.Message)
        {
            Error = error;
        }

        public FensanixException(string message)
            : base(message)
        {
        }

        public FensanixException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public FensanixError Error { get; private set; }
    }
}
