/*
 * Event data for a purchase outcome, holding the product and, on failure, an error message.
 */
namespace Kernel.Payment
{
    using System;
    using Assets.scripts.Kernel.Products;

    public class ProductPurchasedEventArgs<TProduct> : EventArgs where TProduct : ProductInfo
    {
        #region Constructors and Destructors
        /// <summary>
        /// Success passes only the product, so Error stays null; failures pass an error and may
        /// pass a null product.
        /// </summary>
        public ProductPurchasedEventArgs(TProduct product, string error = null)
        {
            this.Product = product;
            this.Error = error;
        }

        #endregion

        #region Public Properties

        public TProduct Product { get; private set; }

        public string Error { get; private set; }

        #endregion
    }
}
