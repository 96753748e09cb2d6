/*
 * Exception type for a failed product purchase; the reason text becomes its message.
 */
namespace Assets.scripts.Kernel.Payment
{
    using System;

    public class ProductPurchaseFailedException : Exception
    {
#region Constructors and Destructors

        public ProductPurchaseFailedException(string reason) : base(reason)
        {
        }

#endregion
    }
}
