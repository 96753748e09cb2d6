/*
 * Navigation hub for the menu scene. ShowView activates the one content view whose object name
 * matches and deactivates the rest. It then reads that view's StatusType to update the status bar,
 * the navigation bar and the remembered tab and sub-category views, and sets ad-banner visibility.
 * Back, also bound to Escape, walks up from Detail to sub-category to tab to start, and from start
 * quits directly or when a quit interstitial opens. Banner, product and configuration events are
 * passed to active content views implementing the matching dependent interface, one per frame. The
 * other methods open and close the dialogs held in its fields.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Configurations;
using Assets.scripts.Kernel.OwnGallery;
using Assets.scripts.Kernel.Products;
using Assets.scripts.Kernel.Puzzles;
using UnityEngine;

namespace Assets.scripts
{
    public class ViewToggle : JigsawBehaviour
    {
        /// <summary>
        /// Appears only in the debug tag, so log lines from separate toggle instances can be told
        /// apart.
        /// </summary>
        private readonly Guid _myId = Guid.NewGuid();


        public GameObject[] ContentViews;
        public StatusBar StatusBar;
        public SetupDialog SetupDialog;
        public LoadingIndicator LoadingIndicator;

        public NavigationBar NavigationBar;
        public ResumeDialog ResumeDialog;
        public SocialDialog SocialDialog;
        public EditDialog EditDialog;
        public OwnPhotoDeleteDialog OwnPhotoDeleteDialog;
        public RatingDialog RatingDialog;
        public LoginReminderDialog LoginReminderDialog;
        public GameObject RemoveAdsPanel;

        private string _lastSubView;
        private string _lastTabView;
        private string _currentViewName;

        private StatusType _currentType;

        private GalleryBase _gallery;

        /// <summary>
        /// Default names of views without a banner; ConfigurationsLoaded replaces the whole array
        /// with the configured list.
        /// </summary>
        private string[] _bannerDisableViews = {"StartView", "DetailView"};

        private GoogleAnalyticsV3 _analyticsV3;

        /// <summary>
        /// Paired with OnDisable, so a toggle enabled again gets the events again.
        /// </summary>
        private void OnEnable()
        {
            AdManager.Instance.AdBannerVisibilityChanged += OnAdBannerVisibilityChanged;
            ProductsManager.Current.Loaded += ProductsLoaded;
            ConfigurationsManager.Current.Loaded += ConfigurationsLoaded;
        }

        void Start()
        {
            // ShowView logs every screen through this field, so no ShowView call may come before
            // Start.
            _analyticsV3 = FindObjectOfType<AnalyticManager>();
            ShowView(typeof (StartView).Name);
        }

        private void Update()
        {
            // Unity reports the Android back button as Escape, so the hardware back key follows
            // the same path as Back.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Back();
            }
        }

        private void OnDisable()
        {
            AdManager.Instance.AdBannerVisibilityChanged -= OnAdBannerVisibilityChanged;
            ProductsManager.Current.Loaded -= ProductsLoaded;
            ConfigurationsManager.Current.Loaded -= ConfigurationsLoaded;
        }

        public GameObject ShowView(string viewName, string statusbarTitle = null)
        {
            // Recorded before the loop, so SetAdBannerVisibilityOnView judges the requested name
            // even when no content view matches it.
            _currentViewName = viewName;

            _analyticsV3.LogScreen(viewName);

            GameObject target = null;
            foreach (var contentView in ContentViews)
            {
                // Every view is visited. If no name matches, all views end up inactive, the method
                // returns null, and _currentType keeps the previous view's type.
                if (contentView.name == viewName)
                {
                    contentView.SetActive(true);
                    // Each content view needs a StatusType component; the code below dereferences
                    // it without a check.
                    _currentType = contentView.GetComponent<StatusType>();
                    // The override is written into the component, so it stays: ShowView("X",
                    // "Foo") followed by ShowView("X") still shows "Foo".
                    if (statusbarTitle != null)
                        _currentType.StatusTitle = statusbarTitle;

                    StatusBar.UpdateStatus(_currentType);

                    switch (_currentType.type)
                    {
                        case StatusType.Type.Tab:
                            // The last tab is the target that Back uses from a sub-category view.
                            _lastTabView = viewName;
                            NavigationBar.Show();
                            NavigationBar.HighlightButton(viewName);
                            break;
                        case StatusType.Type.SubCategory:
                            // The last sub-category is the target that Back uses from a detail
                            // view.
                            _lastSubView = viewName;
                            break;
                        case StatusType.Type.Start:
                            // Returning to start forgets both back targets and hides the
                            // navigation bar.
                            _lastSubView = _lastTabView = null;
                            NavigationBar.Close();
                            break;
                        default:
                            break;
                    }

                    target = contentView;
                }
                else
                {
                    contentView.SetActive(false);
                }
            }

            // Runs after the views are switched and _currentViewName is set, so the banner matches
            // the view now shown.
            SetAdBannerVisibilityOnView();
            return target;
        }

        public void SetAdBannerVisibilityOnView()
        {
            JPLog.Debug("SetAdBannerVisibilityOnView: " + _currentViewName);
            // Each entry is trimmed and compared exactly: with the defaults, "DetailView" hides
            // the banner, while "MainView" asks AdManager to show it if allowed.
            if (_bannerDisableViews.Any(s => s.Trim().Equals(_currentViewName)))
                AdManager.Instance.HideBannerIfNeeded();
            else
                AdManager.Instance.ShowBannerIfAllowed();
        }

        public void Back()
        {
            // Back steps by the kind of the view last shown, so it relies on ShowView having run
            // at least once, as Start ensures.
            switch (_currentType.type)
            {
                case StatusType.Type.SubCategory:
                    ShowView(_lastTabView);
                    break;
                case StatusType.Type.Detail:
                    ShowView(_lastSubView);
                    break;
                case StatusType.Type.Tab:
                    ShowView(typeof (StartView).Name);
                    break;
                case StatusType.Type.Start:
                    // The handler is attached before the request, so the app quits as soon as the
                    // quit interstitial opens. When no interstitial will show, it quits at once.
                    AdManager.Instance.InterstitialOnQuitOpened += InterstitialOnQuitOpened;
                    var willShowInterstitial = AdManager.Instance.ShowInterstitialOnQuitIfAllowed();
                    if (!willShowInterstitial)
                    {
                        Application.Quit();
                    }
                    break;
                default:
                    break;
            }
        }

        private void InterstitialOnQuitOpened()
        {
            Application.Quit();
        }

        public void OpenGallery()
        {
            // The indicator stays open until OnOwnImageSelected closes it.
            LoadingIndicator.Open();

            var galleryHolder = GalleryHolder.GetHolder();

            _gallery = galleryHolder.Gallery;
            // The handler removes itself in OnOwnImageSelected, so each OpenGallery call receives
            // one selection result.
            _gallery.Selected += OnOwnImageSelected;
            _gallery.SelectOwnImage();
        }

        public void ShowSetupDialog(ImageData imageData)
        {
            SetupDialog.Open(imageData);
        }

        public void CloseSetupDialog()
        {
            SetupDialog.Close();
        }

        public void ShowResumeDialog(ImageData image, PuzzleGame puzzleGame)
        {
            ResumeDialog.Open(image, puzzleGame);
        }

        public void CloseResumeDialog()
        {
            ResumeDialog.Close();
        }

        public void ShowLoadingIndicator()
        {
            LoadingIndicator.Open();
        }

        public void CloseLoadingIndicator()
        {
            LoadingIndicator.Close();
        }

        public SocialDialog ShowSocialDialog()
        {
            SocialDialog.Show();
            return SocialDialog;
        }

        public void CloseSocialDialog()
        {
            SocialDialog.Close();
        }

        public void ShowEditDialog()
        {
            EditDialog.Show();
        }

        public void CloseEditDialog()
        {
            EditDialog.Close();
        }

        public void ShowOwnPhotoDeleteDialog(GameObject item, string photoFileName)
        {
            OwnPhotoDeleteDialog.Show(item, photoFileName);
        }

        public void CloseOwnPhotoDeleteDialog()
        {
            OwnPhotoDeleteDialog.Close();
        }

        public void ShowRatingDialog()
        {
            RatingDialog.Show();
        }

        public void CloseRatingDialog()
        {
            RatingDialog.Close();
        }

        public void ShowLoginReminderDialog()
        {
            LoginReminderDialog.Show();
        }

        public void CloseLoginReminderDialog()
        {
            LoginReminderDialog.Close();
        }

        public void ShowNavigationBar()
        {
            NavigationBar.Show();
        }

        public void CloseNavigationBar()
        {
            NavigationBar.Close();
        }

        private void OnAdBannerVisibilityChanged(object sender, AdVisibilityArgs e)
        {
            if (e.Visible)
            {
                // The remove-ads panel is optional; it is shown while the banner is visible and
                // hidden when it is not.
                if (RemoveAdsPanel != null)
                    RemoveAdsPanel.SetActive(true);
            }
            else
            {
                if (RemoveAdsPanel != null)
                    RemoveAdsPanel.SetActive(false);
                else
                    JPLog.Debug(GetDebugTag() + "RemoveAdsButton is null");
            }

            // Only currently active content views are asked, so views hidden now get no visibility
            // update.
            var adBannerVisibilityDependents = this.FindComponents<IAdBannerVisibilityDependent>();
            // The coroutine spreads the calls one component per frame instead of running them all
            // in this handler.
            StartCoroutine(RefreshComponents(adBannerVisibilityDependents, e.Visible));
        }
        private string GetDebugTag()
        {
            return "ViewToggle: " + _myId + " ";
        }

        private void OnOwnImageSelected(object sender, GalleryBase.SelectOwnPhotoArgs args)
        {
            LoadingIndicator.Close();

            _gallery.Selected -= OnOwnImageSelected;

            if (args.IsSuccess)
            {
                ShowEditDialog();
            }
            else
            {
                AppNotification.Current.Info(this, "Sorry, photo cannot be loaded, please try another one!");
            }
        }

        private void ConfigurationsLoaded(object sender, LoadedEventArgs e)
        {
            // The configured comma-separated list replaces the defaults whatever e.IsSuccess says;
            // dependents then learn the success flag.
            _bannerDisableViews = ConfigurationsManager.Current.GetValue<string[]>(ConfigurationGroups.Ads.GetCustomText(),
                ConfigurationKeys.BannerDisableViews.GetCustomText(),
                ConfigurationsManager.CommaStringArrayParser);
            var configsDependents = this.FindComponents<IConfigurationsDependent>();
            StartCoroutine(RefreshComponents(configsDependents, e.IsSuccess));
        }

        private void ProductsLoaded(object sender, LoadedEventArgs e)
        {
            var configsDependents = this.FindComponents<IProductsDependent>();
            // Same one-per-frame pattern as configurations, for views that depend on loaded
            // products.
            StartCoroutine(RefreshComponents(configsDependents, e.IsSuccess));
        }

        private T[] FindComponents<T>()
        {
            // Picks views whose own active flag is set, which after ShowView is only the view
            // shown, unless other code activated more. Views lacking the component are dropped.
            return ContentViews.Where(cv => cv.activeSelf)
                .Select(cv => cv.GetComponent<T>())
                .Where(component => component != null)
                .ToArray();
        }
        /// <summary>
        /// Each overload yields after every call, so with three dependents the last is notified two
        /// frames after the first.
        /// </summary>
        private static IEnumerator RefreshComponents(IConfigurationsDependent[] components, bool isLoadedSuccess)
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var component in components)
            {
                component.OnLoaded(isLoadedSuccess);
                yield return null;
            }
        }
        private static IEnumerator RefreshComponents(IProductsDependent[] components, bool isLoadedSuccess)
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var component in components)
            {
                component.OnLoaded(isLoadedSuccess);
                yield return null;
            }
        }
        private static IEnumerator RefreshComponents(IAdBannerVisibilityDependent[] components, bool visible)
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var component in components)
            {
                component.OnVisibilityChanged(visible);
                yield return null;
            }
        }
    }
}
