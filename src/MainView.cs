/*
 * Main menu view that shows three thumbnail tiles: a random photo pack image, the in-progress
 * saved games and the player's own puzzles. It also wires buttons that switch views through
 * ViewToggle or buy the ad-free option. The InitView coroutine fills the tiles one per frame and
 * runs on enable, when products load and when authentication changes. Each thumbnail comes from a
 * task whose Ended handler sets a texture. Event subscriptions made in OnEnable are removed in
 * OnDisable. The ad placeholder follows banner visibility, and the ad-free frame is hidden once
 * ads are off.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections;
using Assets.scripts;
using Assets.scripts.Kernel.Tasks;
using Assets.scripts.Kernel.OwnGallery;
using Assets.scripts.Kernel.Products;
using UnityEngine;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Puzzles;
using Assets.scripts.Kernel.Common;
using UnityEngine.UI;
using System;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "In vain!")]
public class MainView : JigsawBehaviour, IAdBannerVisibilityDependent, IProductsDependent
{
    public RawImage PhotoPacksRepresentativeImage;
    public RawImage InProgressRepresentativeImage;
    public RawImage OwnPuzzleRepresentativeImage;
    public Image InProgressFrame;
    public Sprite StackFrameSprite;
    public Sprite SingleFrameSprite;

    public GameObject InProgressPuzzles;
    public GridLayoutGroup GridLayout;
    public RectTransform ScrollContent;
    public GameObject PlayButton;
    public Button MyGalleryButton;
    public Button AllPacks;
    public Button AddPuzzleButton;
    public Button AdFreeButton;
    public Button AdFreeFrame;
    public GameObject AdsPlaceHolder;
    public Texture DefaultOwnPuzzleRepresentativeImage;

    /// <summary>
    /// Rebuilds the tiles whenever products finish loading, whether or not loading succeeded.
    /// </summary>
    void IProductsDependent.OnLoaded(bool isSuccess)
    {
        StartCoroutine(InitView());
	}

    void IAdBannerVisibilityDependent.OnVisibilityChanged(bool visible)
    {
        AdsPlaceHolder.SetActive(visible);
    }

    /// <summary>
    /// Each Random is seeded from a fresh Guid hash so that picks differ between instances; the
    /// in-progress tile also draws local paths from _ownPuzzleRandom.
    /// </summary>
    private readonly System.Random _photoPackRandom = new System.Random(Guid.NewGuid().GetHashCode());
    private readonly System.Random _inProgressRandom = new System.Random(Guid.NewGuid().GetHashCode());
    private readonly System.Random _ownPuzzleRandom = new System.Random(Guid.NewGuid().GetHashCode());
    private ViewToggle _viewToggle;

    private void Awake()
    {
        // Looked up once here; every navigation handler below depends on it.
        _viewToggle = FindObjectOfType<ViewToggle>();

        AllPacks.onClick.AddListener(delegate
        {
            _viewToggle.ShowView(typeof(PackView).Name, null);
        });

        InProgressPuzzles.GetComponent<Button>().onClick.AddListener(() => 
                _viewToggle.ShowView(typeof(InProgressView).Name, null));

        MyGalleryButton.onClick.AddListener(OwnPuzzleOnClick);

        AddPuzzleButton.onClick.AddListener(() => _viewToggle.OpenGallery());

        AdFreeButton.onClick.AddListener(PurchaseAdsFree);
        AdFreeFrame.onClick.AddListener(PurchaseAdsFree);
    }

    private void OnEnable()
    {
        // Each subscription is paired with a removal in OnDisable, so a disabled view gets no
        // events.
        GameSettings.Instance.AuthenticationChanged += OnAuthenticationChanged;
        GameSettings.Instance.Changed += OnAdDisplayChanged;
        OwnPuzzleManager.Instance.OnOwnPuzzleAdded += OnOwnPuzzleAdded;
        
        // The frame is only ever hidden here, never shown again.
        if (!GameSettings.Instance.DisplaysAds)
            AdFreeFrame.gameObject.SetActive(false);

        StartCoroutine(InitView());
    }

    private void OnDisable()
    {
        GameSettings.Instance.AuthenticationChanged -= OnAuthenticationChanged;
        OwnPuzzleManager.Instance.OnOwnPuzzleAdded -= OnOwnPuzzleAdded;
        GameSettings.Instance.Changed -= OnAdDisplayChanged;
        StopAllCoroutines();
    }

    /// <summary>
    /// A newly added own puzzle becomes this tile's thumbnail and re-enables the gallery button,
    /// which is disabled when no own puzzles exist.
    /// </summary>
    private void OnOwnPuzzleAdded(object sender, OwnPuzzleManager.OwnPuzzleAddedEventArgs eventArgs)
    {
        var localImage = eventArgs.LocalImageData;
        RunThumbnailTask(localImage.FilePath, OwnPuzzleRepresentativeImage);
        if (!MyGalleryButton.enabled)
        {
            MyGalleryButton.enabled = true;
        }
    }

    private void OnAdDisplayChanged(object sender, GameSettings.ChangedEventArgs args)
    {
        // Reacts only to the DisplaysAds setting turning off.
        if (args.SettingName ==
            NameExtractor.Extract<IGameSettings>(gs => gs.DisplaysAds) &&
            !GameSettings.Instance.DisplaysAds)
        {
            AdFreeFrame.gameObject.SetActive(false);
        }
    }  

    /// <summary>
    /// Yields a frame between tiles to spread the loading work.
    /// </summary>
    private IEnumerator InitView()
    {
        InitializedPhotoPackThumbnail();
        yield return null;
        InitializeInProgressThumbnail();
        yield return null;
        InitializeOwnPuzzleThumbnail();  
    }

    private void InitializeInProgressThumbnail()
    {
        var savedGameTask = new LoadSavedGameTask();
        savedGameTask.Ended += (sender, args) =>
        {
            var gameLites = savedGameTask.Result;

            if (gameLites == null || gameLites.Length == 0)
            {
                // Without saved games the tile is hidden, and ResetContentSize below shrinks the
                // scroll content.
                InProgressPuzzles.SetActive(false);
            } else 
            {
                InProgressPuzzles.SetActive(true);

                if (gameLites.Length == 1)
                {
                    var result = gameLites[0];

                    InProgressFrame.sprite = SingleFrameSprite;
                    PlayButton.SetActive(true);

                    var button = PlayButton.GetComponent<Button>();
                    var puzzleBehaviour = new CommonPuzzleBehaviour();
                    // Listeners are cleared first so that repeated InitView runs do not stack load
                    // handlers on the play button.
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(()  => puzzleBehaviour.LoadSavedPuzzle(result));

                    // A game made from the player's own image is shown from its file; any other
                    // game is shown by image id.
                    if (!string.IsNullOrEmpty(result.LocalImagePath))
                    {
                        RunThumbnailTask(result.LocalImagePath, InProgressRepresentativeImage);
                    }
                    else
                    {
                        ShowSavedGameThumbnail(result.Id);
                    }
                }
                else
                {
                    InProgressFrame.sprite = StackFrameSprite;
                    // With several saves, a random game without a local path is preferred; a
                    // random local path is used only when every save has one.
                    var noLocalImagePath = gameLites.Where(r => r.LocalImagePath == null);
                    var idCandidates = noLocalImagePath.Select(s => s.Id).ToArray();

                    if (idCandidates.Length > 0)
                    {
                        var id = PhotoPacksUtils.GetRandomizedImageId(idCandidates, _inProgressRandom);

                        ShowSavedGameThumbnail(id);
                    } else {

                        var gameLitesWithLocalImage = gameLites.Where(t => t.LocalImagePath != null).ToArray();
                        var pathCandidates = gameLitesWithLocalImage.Select(local => local.LocalImagePath).ToArray();
                        var localImagePath = PhotoPacksUtils.GetRandomizedLocalImage(pathCandidates, _ownPuzzleRandom);

                        RunThumbnailTask(localImagePath, InProgressRepresentativeImage);
                    }

                    // With several saves there is no direct play; clicking the tile opens
                    // InProgressView.
                    PlayButton.SetActive(false);
                }
            }

            // Runs after the tile's visibility is set so that the scroll height counts it
            // correctly.
            ResetContentSize();
        };
        savedGameTask.ExecuteCoroutine(this);
    }

    private void  InitializedPhotoPackThumbnail()
    {
        var imageData = PhotoPacksUtils.GetRandomizedImageData(ProductsManager.Current.DisplayablePacks, _photoPackRandom);

        if (imageData == null)
        {
            // No image data, for example when no packs are displayable, falls back to the
            // no-connection texture.
            PhotoPacksRepresentativeImage.texture = Defaults.Textures.NoConnectionTexture;
        }
        else
        {
            var task = new LoadThumbnailTask(imageData);
            task.Ended += (sender, args) => PhotoPacksRepresentativeImage.texture = ((LoadThumbnailTask)sender).Result;
            task.ExecuteCoroutine(this);
        }
    }

    private void  InitializeOwnPuzzleThumbnail()
    {
        var task = new LoadAllLocalImageDataTask();
        task.Ended += (sender, args) =>
        {
            var locals = task.Result;

            if (locals.Any())
            {
                var pathCandidates = locals.Select(local => local.FilePath).ToArray();
                var randomizedLocalImage = PhotoPacksUtils.GetRandomizedLocalImage(pathCandidates, _ownPuzzleRandom);
                RunThumbnailTask(randomizedLocalImage, OwnPuzzleRepresentativeImage);

            }
            else
            {
                // With no own puzzles the gallery button is disabled until OnOwnPuzzleAdded
                // enables it again.
                MyGalleryButton.enabled = false;
                OwnPuzzleRepresentativeImage.texture = DefaultOwnPuzzleRepresentativeImage;
            }
        };
        task.ExecuteCoroutine(this);
    }

    /// <summary>
    /// Loads the thumbnail for a file path and assigns it to the given image when the task ends.
    /// </summary>
    private void RunThumbnailTask(string path, RawImage rawImage)
    {
        var task = new LoadThumbnailTask(path);
        task.Ended += (sender, args) => rawImage.texture = ((LoadThumbnailTask)sender).Result;
        task.ExecuteCoroutine(this);
    }

    private void ShowSavedGameThumbnail(int imageId)
    {
        var task = new LoadThumbnailTask(imageId);
        task.Ended += (sender, args) => 
            InProgressRepresentativeImage.texture = ((LoadThumbnailTask)sender).Result;
        task.ExecuteCoroutine(this);
    }

    public void ResetContentSize()
    {
        int activeChildCount = ScrollContent.transform.Cast<Transform>().Count(child => child.gameObject.activeInHierarchy);
        // Example: 3 active children with cell height 200 and spacing 20 give 3 × 200 + 2 × 20 =
        // 640.
        float contentHeight = (activeChildCount * GridLayout.cellSize.y) + ((activeChildCount - 1) * GridLayout.spacing.y);
        // Only the height changes; the current width is kept.
        ScrollContent.sizeDelta = new Vector2(ScrollContent.rect.width, contentHeight);
    }


    public void OwnPuzzleOnClick()
    {
        _viewToggle.ShowView(typeof(OwnPuzzleView).Name, null);
    }

    private void OnAuthenticationChanged(object sender, GameSettings.AuthenticationEventArgs args)
    {
        // The tiles are rebuilt because saved games and images may depend on the signed-in
        // account.
        StartCoroutine(InitView());
    }

    public void PurchaseAdsFree()
    {
		AdManager.Instance.PurchaseAdFree();
    }

    private class LoadAllLocalImageDataTask : LocalTask<LocalImageData[]>
    {
        /// <summary>
        /// Loads everything, yields one frame, and then publishes Result before signalling the end
        /// so that Ended handlers can read it.
        /// </summary>
        protected override IEnumerator Do()
        {
            SignalStart();

            var locals = OwnPuzzleManager.LoadAllLocalImageData();
            yield return null;
            Result = locals;

            SignalEnd();
        }
    }

    private class LoadSavedGameTask : LocalTask<PuzzleGameLite[]>
    {
        protected override IEnumerator Do()
        {
            SignalStart();

            // Same pattern as the local image task, but reads the lightweight saved-game records.
            var puzzleGame = new PuzzleGame();
            var gameLites = puzzleGame.LoadPuzzleGameLites();
            yield return null;
            Result = gameLites;

            SignalEnd();
        }
    }
}
