/*
 * Holds the app-wide photo pack list and drives loading. Load wraps and sorts the packs, resets
 * the image cache to all their images, then starts payment setup. Completion is signalled through
 * OnLoaded, either at once or when the payment manager reports that it has loaded.
 */
using System.Linq;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Assets.scripts.Kernel.Payment;
using Kernel.Payment;

namespace Assets.scripts.Kernel.Products
{
  public class ProductsManager : AsyncLoadable
  {
    private static ProductsManager _current;

    /// <summary>
    /// Starts with an empty array so PhotoPacks and DisplayablePacks work before Load.
    /// </summary>
    private ProductsManager()
    {
      PhotoPacks = new PhotoPackInfo[0];
      AdsFreeInfo = new AdsFreeInfo();
    }

    public static ProductsManager Current
    {
      get
      {
        return _current ?? (_current = new ProductsManager());
      }
    }

    public PhotoPackInfo[] PhotoPacks { get; set; }

    /// <summary>
    /// Recomputed on each read: active packs with at least one playable image that can be bought or
    /// accessed.
    /// </summary>
    public PhotoPackInfo[] DisplayablePacks
    {
      get
      {
        return
          PhotoPacks
            .Where(pack => pack.PackInfo.IsActive)
            .Select(pack => new
              {
                pack,
                playableImages = pack.PackInfo.PlayableImages
              })
              .Where(combi => combi.playableImages != null && combi.playableImages.Any())
            .Select(combi => combi.pack)
            .Where(pack => pack.CanPurchase || pack.CanAccess)
            .ToArray();
      }
    }

    public AdsFreeInfo AdsFreeInfo { get; private set; }

    /// <summary>
    /// The cache reset reads the PhotoPacks set by the first step, so the order matters.
    /// </summary>
    public void Load(PhotoPack[] packs)
    {
      InitializePhotoPacksInternal(packs);
      ResetCachedImages();
      InitializePayment();
    }

    private void InitializePhotoPacksInternal(PhotoPack[] packs)
    {
      var packsWithPerChapterInfo = packs.Select(pack => new PhotoPackInfo {PackInfo = pack});

      PhotoPacks = packsWithPerChapterInfo.OrderBy(pack => pack.PackInfo.Order).ToArray();
    }

    private void ResetCachedImages()
    {
      var images = PhotoPacks.Select(pp => pp.PackInfo).SelectMany(pp => pp.Images).ToArray();
      ImagesManager.Current.Initialize(images);
    }

    /// <summary>
    /// Does nothing when payment is supported and the manager is in the BeingInitialized state.
    /// Otherwise it reports success at once if there is no payment support, connection or pack, and
    /// else waits for Loaded.
    /// </summary>
    private void InitializePayment()
    {
      var paymentManager = PaymentManager.Instance;
      if (!PaymentManager.IsSupported
          || paymentManager.CurrentState != PaymentBase.State.BeingInitialized)
      {
        if (!PaymentManager.IsSupported
            || !NetworkAdapter.CheckInternetConnection()
            || !PhotoPacks.Any())
        {
          OnLoaded(true);
          return;
        }

        paymentManager.Loaded += OnPaymentLoaded;
        paymentManager.Load();
      }
    }

    private void OnPaymentLoaded(object sender, LoadedEventArgs args)
    {
      // Unsubscribes first so a later Loaded event cannot signal again, then passes the payment
      // result on.
      PaymentManager.Instance.Loaded -= OnPaymentLoaded;
      OnLoaded(args.IsSuccess);
    }
  }
}
