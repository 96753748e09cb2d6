namespace Kernel.Products
{
    /// <summary>
    /// How the store sells a product: its id there and its price, shown and in micro-units.
    /// </summary>
    public class SellInfo
    {
        public string ProductInStoreId { get; set; }

        public string Price { get; set; }

        public long PriceAmountMicros { get; set; }

        public string CurrencyCode { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }
}
