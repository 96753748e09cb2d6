/*
 * Product model for the purchase that removes ads; it adds nothing to ProductInfo.
 */
namespace Assets.scripts.Kernel.Products
{
    public class AdsFreeInfo : ProductInfo
    {
        public AdsFreeInfo()
        {
        }
    }
}
