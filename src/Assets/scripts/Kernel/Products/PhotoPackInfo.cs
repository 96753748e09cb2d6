/*
 * Adds a photo pack to the base sale state, with a special-price flag and a free test that also
 * checks prices.
 */
using Kernel.Products;

namespace Assets.scripts.Kernel.Products
{
  public class PhotoPackInfo : ProductInfo
  {
    public PhotoPack PackInfo { get; set; }

    public bool IsSpecial
    {
      get
      {
        return PackInfo.SpecialPrice != null;
      }
    }

    /// <summary>
    /// Also needs both prices to be null or at most zero.
    /// </summary>
    public override bool IsFree
    {
      get
      {
        return base.IsFree && (PackInfo.StandardPrice == null || PackInfo.StandardPrice.Value <= 0)
               && (PackInfo.SpecialPrice == null || PackInfo.SpecialPrice.Value <= 0);
      }
    }
  }
}
