/*
 * Exception carrying an error message together with the numeric code an API call returned.
 */
namespace Kernel.Payment
{
    using System;

    public class ApiCallException : Exception
    {
        public ApiCallException(string message, int returnedCode)
            :base(message)
        {
            this.ReturnedCode = returnedCode;
        }

        public int ReturnedCode { get; private set; }
    }
}
