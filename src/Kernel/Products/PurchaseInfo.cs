using System;

namespace Kernel.Products
{
    /// <summary>
    /// The store's record of a purchase of a product.
    /// </summary>
    public class PurchaseInfo
    {
        public string OrderId { get; set; }

        public DateTime PurchasedOn { get; set; }

        public string ExtraInfo { get; set; }

        public string Token { get; set; }

        public string Signature { get; set; }

        public string PackageName { get; set; }
    }
}
