/*
 * Exception carrying an error message and an optional underlying cause.
 */
using System;

namespace Assets.scripts.Kernel.Tasks
{
    public class FailedInternetConnectionException : Exception
    {
        /// <summary>
        /// Omitting innerException passes null to the base Exception.
        /// </summary>
        public FailedInternetConnectionException(string error, Exception innerException = null) : base(error, innerException)
        {
        }
    }
}
