/*
 * Lists the displayable photo packs, one item per pack, with a title, buy or offer state and a
 * thumbnail loaded in the background. On enable, and again when products finish loading, it takes
 * the packs from ProductsManager, gets their representative images and rebuilds the list. Each
 * item registers a thumbnail task whose end sets the item's RawImage. Disabling unregisters the
 * tasks, stops coroutines, closes connections in the request group and unloads unused assets.
 */
using Assets.scripts;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Assets.scripts.Kernel.Products;
using Assets.scripts.Kernel.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class PackView : DynamicScrollView, IProductsDependent
{
    /// <summary>
    /// Thumbnail requests are tagged with this group so OnDisable closes only these connections.
    /// </summary>
    private const string RequestGroup = "get_representative_image_of_packs";

    private ViewToggle _viewToggle;
    private PhotoPackInfo[] _packsToDisplay;
    /// <summary>
    /// Read by the same position as the pack array, so both must stay in the same order.
    /// </summary>
    private RemoteImageData[] _images;


    /// <summary>
    /// Reruns the enable path whether or not loading succeeded.
    /// </summary>
    void IProductsDependent.OnLoaded(bool isSuccess)
    {
        OnEnable();
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        _viewToggle = FindObjectOfType<ViewToggle>();
    }

    private void OnEnable()
    {
        _packsToDisplay = ProductsManager.Current.DisplayablePacks;
        SetupPhotoPacksList();
    }
    private void OnDisable()
    {
        CoroutineTasksManager.Current.Unregister(this);
        StopAllCoroutines();
        NetworkAdapter.ClosePuzzleServiceConnections(RequestGroup);
        Resources.UnloadUnusedAssets();
    }

    private void SetupPhotoPacksList()
    {
        _images = PhotoPacksUtils.GetRepresentativeImageData(_packsToDisplay);

        // Tasks of the previous build are dropped before the new items register theirs.
        CoroutineTasksManager.Current.Unregister(this);
        InitializeList(_images.Length);
        CoroutineTasksManager.Current.RunOnce(this, 1);
    }

    protected override GameObject InitializeNewItem(int position)
    {
        var item = Instantiate(ItemPrototype);
        var pack = _packsToDisplay[position];

        var packButton = item.transform.Find("Pack").gameObject.GetComponent<Button>();
        packButton.onClick.AddListener(() => DisplayImagesInPack(pack));
        var packTitleText = item.transform.Find("Pack/PackTitle/PackTitleText").GetComponent<Text>();
        // Titles over 16 characters are cut at a word boundary by ElipseText.
        packTitleText.text = ElipseText(pack.PackInfo.Name, 16);
        

        var buyStatusButton = item.transform.Find("BuyStatusPanel/BuyStatusButton").GetComponent<Button>();
        // An accessible pack gets a disabled buy button; a special pack shows the offer badge only
        // when discount and days left are both positive, e.g. 25 and 3 gives "25%\nOFF".
        if (pack.CanAccess)
        {
            buyStatusButton.interactable = false;
        }
        else if (pack.IsSpecial)
        {
            int percentDiscounted = pack.PackInfo.PercentDiscounted();
            int daysLeft = pack.PackInfo.DaysLeft;
            if (percentDiscounted > 0 && daysLeft > 0)
            {
                GameObject offerBadge = item.transform.Find("Pack/Offer").gameObject;
                offerBadge.SetActive(true);

                GameObject offerText = offerBadge.transform.Find("OfferTitle").gameObject;
                Text discountPercentageText = offerText.GetComponent<Text>();
                discountPercentageText.text = percentDiscounted + "%\nOFF";
            }

        }

        var image = _images[position];
        InitiateImage(image, item);

        return item;
    }


    private void DisplayImagesInPack(PhotoPackInfo pack)
    {
        GameObject go = _viewToggle.ShowView(typeof(DetailView).Name, pack.PackInfo.Name);
        var detailView = go.GetComponent<DetailView>();
        detailView.LoadPhotos(pack);
    }


    private void InitiateImage(RemoteImageData image, GameObject newItem)
    {
        GameObject pictureView = newItem.transform.FindChild("Pack/Picture").gameObject;
        RawImage display = (RawImage)pictureView.GetComponent(typeof(RawImage));
        LoadImage(image, display);
    }


    private void LoadImage(RemoteImageData image, RawImage display)
    {
        var task = new LoadThumbnailTask(image, null, null) { RequestGroup = RequestGroup };
        task.Ended +=
            (sender, args) =>
            {
                // The display is captured per item, so each finished task fills its own picture.
                display.texture = ((LoadThumbnailTask)sender).Result;
            };
        CoroutineTasksManager.Current.Register(this, task);
    }

    /// <summary>
    /// Trims the text and returns it unchanged if it fits; otherwise it cuts at the last space in
    /// the first length characters and appends "...". For "Summer Holiday Photos" with 16, the cut
    /// "Summer Holiday P" has its last space at 14, giving "Summer Holiday...". With no space the
    /// hard cut is kept.
    /// </summary>
    public string ElipseText(string text, int length)
    {
        text = text.Trim();
        if (text.Length <= length)
        {
            return text;
        }

        string elipsedText = text.Substring(0, length);
        elipsedText = elipsedText.Trim();
        int lastWordIndex = elipsedText.LastIndexOf(" ");
        string visiblElipsedText = lastWordIndex > 0 ? text.Substring(0, lastWordIndex) : elipsedText;

        return visiblElipsedText + "...";
    }
}
