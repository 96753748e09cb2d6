/*
 * Shows one photo pack as a grid of thumbnails, with price, discount and buy controls when the
 * pack is neither free nor purchased. LoadPhotos stores the pack and its playable images, then
 * calls SetViewUpInternal, which also runs again when products finish loading or authentication
 * changes. SetViewUpInternal rebuilds the grid through the base InitializeList, which calls
 * InitializeNewItem once per position to create an item, record it by image Id and queue a
 * thumbnail task; these tasks are then registered with CoroutineTasksManager and run. A purchase
 * event makes every item clickable, and pack statistics for a signed-in user add piece-count
 * badges to items.
 */
using Assets.scripts;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Assets.scripts.Kernel.Payment;
using Assets.scripts.Kernel.Products;
using Assets.scripts.Kernel.Puzzles;
using Assets.scripts.Kernel.Stats;
using Assets.scripts.Kernel.Tasks;
using Kernel.Payment;
using Kernel.Products;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail view showing a photo pack
/// </summary>
public class DetailView : DynamicScrollView, IProductsDependent
{
    /// <summary>
    /// Maps each image Id to its grid item; filled by InitializeNewItem and read by
    /// SetAllImagesAsClickable and OnHistorySuccessAvailable.
    /// </summary>
    private readonly Dictionary<int, GameObject> _itemsDictionary = new Dictionary<int, GameObject>();

    /// <summary>
    /// Constant for google to micro converting.
    /// </summary>
    private const int GooglePriceMircoUnit = 1000000;

    /// <summary>
    /// The request group.
    /// </summary>
    private const string RequestGroup = "get_images_of_pack";

    /// <summary>
    /// The status of the premium pack.
    /// </summary>
    public GameObject PremiumPackStatus;

    /// <summary>
    /// The photo count.
    /// </summary> 
    public Text PhotoCount;

    /// <summary>
    /// The discount info.
    /// </summary>
    public Text DiscountInfo;

    /// <summary>
    ///  The buy button.
    /// </summary>
    public Button BuyButton;

    /// <summary>
    /// The price text.
    /// </summary>
    public Text PriceText;

    /// <summary>
    /// The view toggle.
    /// </summary>
    public ViewToggle ViewToggle;

    /// <summary>
    /// The old price panel.
    /// </summary>
    public GameObject OldPricePannel;
    /// <summary>
    /// The current pack.
    /// </summary>
    private PhotoPackInfo _currentPack;

    /// <summary>
    /// The playable images.
    /// </summary>
    private RemoteImageData[] _playableImages;

    /// <summary>
    /// The download thumbnail tasks of current detail view.
    /// </summary>
    private List<ITask> _downloadThumbnailTasks = new List<ITask>();

    /// <summary>
    /// Called when products loaded
    /// </summary>
    /// <param name="isSuccess">
    /// The is Success.
    /// </param>
    void IProductsDependent.OnLoaded(bool isSuccess)
    {
        // Reruns the whole setup whatever isSuccess is, so _currentPack must already be set by
        // LoadPhotos.
        SetViewUpInternal();
    }

    private void OnEnable()
    {
        // OnDisable removes exactly these handlers; the payment ones are attached only when
        // payments are supported.
        GameSettings.Instance.AuthenticationChanged += OnAuthenticationChanged;
        
        if (PaymentManager.IsSupported)
        {
            var instance = PaymentManager.Instance;
            instance.PhotoPackPurchased += PaymentOnPhotoPackPurchased;
            instance.PurchasingFailed += PaymentOnPurchasingFailed;
        }
    }

    private void OnDisable()
    {
        GameSettings.Instance.AuthenticationChanged -= OnAuthenticationChanged;

        if (PaymentManager.IsSupported)
        {
            var instance = PaymentManager.Instance;
            instance.PhotoPackPurchased -= PaymentOnPhotoPackPurchased;
            instance.PurchasingFailed -= PaymentOnPurchasingFailed;
        }

        // Drops queued thumbnail tasks, stops coroutines and closes requests in RequestGroup, so
        // no download keeps writing into this view after it is disabled.
        CoroutineTasksManager.Current.Unregister(this);
        StopAllCoroutines();
        NetworkAdapter.ClosePuzzleServiceConnections(RequestGroup);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Load a pack.
    /// </summary>
    public void LoadPhotos(PhotoPackInfo pack)
    {
        _currentPack = pack;
        _playableImages = pack.PackInfo.PlayableImages;

        SetViewUpInternal();
    }

    private void SetViewUpInternal()
    {
        // Shows the buy panel only for a pack that is neither free nor purchased; otherwise the
        // premium controls are hidden.
        if (!_currentPack.IsFree && !_currentPack.IsPurchased)
        {
            PremiumPackStatus.SetActive(true);
            BuyButton.gameObject.SetActive(true);
            // Removing first keeps a single TriggerPayment listener however many times setup runs.
            BuyButton.onClick.RemoveListener(TriggerPayment);
            BuyButton.onClick.AddListener(TriggerPayment);
            PhotoCount.text = _playableImages.Length + " PHOTOS";
            PriceText.text = string.Format("{0}", _currentPack.SellInfo.Price);
            SetUpDiscountText(_currentPack);
        }
        else
        {
            SetAsPlayable();
        }

        // Must be cleared before InitializeList, because InitializeNewItem adds by image Id and a
        // second Add of the same key would throw.
        _itemsDictionary.Clear();
        _downloadThumbnailTasks.Clear();

        // Drops tasks registered by an earlier setup before the new ones are queued.
        CoroutineTasksManager.Current.Unregister(this);

        // Fills _itemsDictionary and _downloadThumbnailTasks, so it has to come before
        // RegisterDowloadThumnailTasks.
        InitializeList(_playableImages.Length);
        RegisterDowloadThumnailTasks();
        CoroutineTasksManager.Current.RunOnce(this, 1);

        StatisticManager manager = new StatisticManager();
        // Statistics are requested only for a signed-in user; the result arrives in
        // OnHistorySuccessAvailable.
        if (GameSettings.Instance.User != null)
        {
            int userID = GameSettings.Instance.User.UserId;
            manager.GetAllPackStatistic(userID, this, OnHistorySuccessAvailable);
        }
    }

    /// <summary>
    /// Registers tasks alternating between the first and second half of the list; with 5 tasks the
    /// first half takes ceil(2.5) = 3 (0, 1, 2), the second gets 3 and 4, and the registration
    /// order is 0, 3, 1, 4, 2.
    /// </summary>
    private void RegisterDowloadThumnailTasks()
    {
        if (!_downloadThumbnailTasks.Any())
        {
            return;
        }

        var taskCount = _downloadThumbnailTasks.Count;
        if (taskCount == 1)
        {
            CoroutineTasksManager.Current.Register(this, _downloadThumbnailTasks[0]);
        }
        else
        {
            var firstHalf = _downloadThumbnailTasks.GetRange(0, (int)Math.Ceiling(taskCount / 2d));
            var secondHalf = _downloadThumbnailTasks.GetRange(firstHalf.Count, taskCount - firstHalf.Count);

            for (var i = 0; i < firstHalf.Count; i++)
            {
                CoroutineTasksManager.Current.Register(this, firstHalf[i]);

                if (i < secondHalf.Count)
                {
                    CoroutineTasksManager.Current.Register(this, secondHalf[i]);
                }
            }

            firstHalf.Clear();
            secondHalf.Clear();
        }

        // Emptied so a later call cannot register the same tasks again.
        _downloadThumbnailTasks.Clear();
    }

    private void TriggerPayment()
    {
        // A click does nothing unless payments are both supported and ready.
        if (PaymentManager.IsSupported && PaymentManager.IsReady)
        {
            this.StartPaymentProcess();
        }
    }

    private void StartPaymentProcess()
    {
        PaymentManager.Instance.PurchasePhotoPack(this._currentPack.PackInfo.Id);
    }

    private void SetAsPlayable()
    {
        PremiumPackStatus.SetActive(false);
        BuyButton.gameObject.SetActive(false);
        OldPricePannel.SetActive(false);
    }

    private void PaymentOnPhotoPackPurchased(object sender, ProductPurchasedEventArgs<PhotoPackInfo> args)
    {
        // A null Product is ignored; otherwise the premium controls are hidden and every item gets
        // its click handlers.
        if (args.Product != null)
        {
            AppNotification.Current.Info(this, "Thank you for your purchase. Enjoy your new beautiful photos!");
            this.SetAsPlayable();
            this.SetAllImagesAsClickable();

            PriceText.text = "Have fun!";

            JPLog.Debug(string.Format("Payment - Photo Pack Id {0} was purchased.", args.Product.PackInfo.Id));
        }
    }

    private void PaymentOnPurchasingFailed(object sender, ProductPurchasedEventArgs<ProductInfo> args)
    {
        // Wraps the purchase error so it can be both shown to the user and reported.
        var ex = new ProductPurchaseFailedException(args.Error);
        AppNotification.Current.Error(this, ex);
        ErrorLogger.ReportError(ex);
    }

    private void SetUpDiscountText(PhotoPackInfo pack)
    {
        // Old price and discount text appear only for special packs with both days left and a
        // discount above zero; every other case hides both.
        if (pack.IsSpecial)
        {
            var daysLeft = pack.PackInfo.DaysLeft;
            var percentDiscounted = pack.PackInfo.PercentDiscounted();

            if ((daysLeft > 0) && (percentDiscounted > 0))
            {
                this.OldPricePannel.SetActive(true);
                Text oldPrice = this.OldPricePannel.GetComponentInChildren<Text>();
                oldPrice.text = OldPriceWithTax(pack.SellInfo, percentDiscounted);

                DiscountInfo.gameObject.SetActive(true);
                // Singular for exactly one day, e.g. "*SAVE 30% (ONLY 1 DAY LEFT)".
                string day = "DAYS";
                if (daysLeft == 1)
                {
                    day = "DAY";
                }

                DiscountInfo.text = string.Format("*SAVE {0}% (ONLY {1} {2} LEFT)", percentDiscounted, daysLeft, day);
            }
            else
            {
                OldPricePannel.SetActive(false);
                DiscountInfo.gameObject.SetActive(false);
            }
        }
        else
        {
            OldPricePannel.SetActive(false);
            DiscountInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Recovers the undiscounted price by dividing the current price by the remaining fraction:
    /// 2990000 micros at 50% gives 2.99 / 0.5 = 5.98, printed as "5.98" plus the currency code;
    /// percent must stay below 100.
    /// </summary>
    private static string OldPriceWithTax(SellInfo sellInfo, double percent)
    {
        double oldPrice = (Convert.ToDouble(sellInfo.PriceAmountMicros) / GooglePriceMircoUnit) / ((100 - percent) / 100);
        return Math.Round(oldPrice, 2, MidpointRounding.AwayFromZero) + " " + sellInfo.CurrencyCode;
    }

    protected override GameObject InitializeNewItem(int position)
    {
        // The base InitializeList parents, names and activates the returned item.
        var item = Instantiate<GameObject>(ItemPrototype);
        var imageData = _playableImages[position];

        // Throws if two playable images share an Id.
        _itemsDictionary.Add(imageData.Id, item);

        // Items of an inaccessible pack get no click handlers until a purchase calls
        // SetAllImagesAsClickable.
        if (_currentPack.CanAccess)
        {
            SetImageAsClickable(item, imageData);
        }

        var pictureObj = item.transform.FindChild("Picture").gameObject;
        var thumbnail = (RawImage)pictureObj.GetComponent(typeof(RawImage));

        var task = new LoadThumbnailTask(imageData)
        {
            RequestGroup = RequestGroup
        };
        // The thumbnail texture is set only when the task ends, from its Result.
        task.Ended += (sender, args) => { thumbnail.texture = ((LoadThumbnailTask)sender).Result; };
        _downloadThumbnailTasks.Add(task);

        return item;
    }

    private void SetImageAsClickable(GameObject imageObject, RemoteImageData imageData)
    {
        // A saved game for this image shows the save indicator and opens the resume dialog on
        // click; otherwise the click opens the setup dialog.
        var game = PuzzleGame.Load(imageData.Id);
        var button = imageObject.GetComponent<Button>();
        if (game != null)
        {
            var saveGameIndicator = imageObject.transform.FindChild("SaveGameIndicator").gameObject;
            saveGameIndicator.SetActive(true);
            button.onClick.AddListener(
                () => { ViewToggle.ShowResumeDialog(imageData, game); });
        }
        else
        {
            button.onClick.AddListener(() => { this.ViewToggle.ShowSetupDialog(imageData); });
        }
    }

    private void SetAllImagesAsClickable()
    {
        foreach (var image in _playableImages)
        {
            // Relies on the grid already being built; an image Id missing from the dictionary
            // makes the indexer throw.
            GameObject imageObject = this._itemsDictionary[image.Id];
            SetImageAsClickable(imageObject, image);
        }
    }

    /// <summary>
    /// Handle authentication changed.
    /// </summary>
    /// <param name="sender">
    /// The sender of the event.
    /// </param>
    /// <param name="args">
    /// The args of the event.
    /// </param>
    private void OnAuthenticationChanged(object sender, GameSettings.AuthenticationEventArgs args)
    {
        this.SetViewUpInternal();
    }

    public void OnHistorySuccessAvailable(object sender, PackStatsLoadedEventArgs args)
    {
        PackStatistic[] allStats = args.AllStats;
        // Nothing is shown if the statistics contain no entry for the current pack.
        PackStatistic currentPackStat = allStats.FirstOrDefault(statistic => statistic.PackId == _currentPack.PackInfo.Id);
        if (currentPackStat != null)
        {
            foreach (var photoId in _itemsDictionary.Keys)
            {
                GameObject itemObj = _itemsDictionary[photoId];
                // Sorting by piece count first makes the badge show the photo's highest count, so
                // records of 100 and 500 pieces show 500.
                PhotoStatistic photoStat = currentPackStat.PhotoStatisticList.OrderByDescending(statistics => statistics.NumberOfPieces).FirstOrDefault(statistics => statistics.PhotoId == photoId);
                GameObject badge = itemObj.transform.FindChild("Badge").gameObject;
                if (photoStat != null)
                {
                    badge.SetActive(true);

                    GameObject pieceNumberObj = itemObj.transform.FindChild("Badge/HorizontalLayout/PieceNumber").gameObject;
                    Text pieceNumberText = pieceNumberObj.GetComponent<Text>();
                    pieceNumberText.text = photoStat.NumberOfPieces.ToString();

                    // The rotation icon is enabled only for photos solved with rotation.
                    if (photoStat.SolvedWithRotation)
                    {
                        GameObject rotationIconObj = itemObj.transform.FindChild("Badge/HorizontalLayout/RotationIcon").gameObject;
                        Button rotationIconBtn = rotationIconObj.GetComponent<Button>();
                        rotationIconBtn.interactable = true;
                    }

                }
            }
        }
    }
}
