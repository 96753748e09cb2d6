/*
 * Exception whose fixed message tells the caller to wait until initialization has finished.
 */
namespace Kernel.Payment
{
    using System;

    public class NotInitializedYetException : Exception
    {
        public NotInitializedYetException() : base("The current instance has not been completely initialized yet. Please wait.")
        {
        }
    }
}
