/*
 * Exception types for DBA errors. DbaConnectionException derives from DbaException, so a handler
 * for DbaException also catches connection failures.
 */
using System;

namespace DBACommon.Logic.Exception
{
    public class DbaException : System.Exception
    {
        public DbaException()
        {
        }

        public DbaException(string message) : base(message)
        {
        }

        public DbaException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }

    public class DbaConnectionException : DbaException
    {
        public DbaConnectionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying cause as InnerException.
        /// </summary>
        public DbaConnectionException(string message, System.Exception e) : base(message, e)
        {
        }
    }
}
