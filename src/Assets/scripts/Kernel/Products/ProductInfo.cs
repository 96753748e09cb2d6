/*
 * Derives access from sale state: no sell info means free, purchase info means purchased, and
 * either one grants access.
 */
using Kernel.Products;

namespace Assets.scripts.Kernel.Products
{
  public class ProductInfo
  {
    public SellInfo SellInfo { get; set; }

    public PurchaseInfo PurchaseInfo { get; set; }

    public virtual bool IsFree
    {
      get
      {
        return SellInfo == null;
      }
    }

    public virtual bool IsPurchased
    {
      get
      {
        return PurchaseInfo != null;
      }
    }

    public virtual bool CanAccess
    {
      get
      {
        return IsFree || IsPurchased;
      }
    }

    /// <summary>
    /// Purchasable and base-free are exclusive, since both depend only on SellInfo.
    /// </summary>
    public virtual bool CanPurchase
    {
      get
      {
        return SellInfo != null;
      }
    }
  }
}
