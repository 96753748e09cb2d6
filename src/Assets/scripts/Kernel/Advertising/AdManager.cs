/*
 * Decides when the banner and interstitial ads show, from the Ads configuration group, the ads
 * setting and the solved-game count. The single instance is made on first access. That starts
 * loading the banner and the first interstitial, and holds the InitAdBanner blocking work until
 * the banner reports back. A closed interstitial triggers the next load, and turning ads off in
 * settings hides the banner. The quit interstitial sets a flag so that its opening raises
 * InterstitialOnQuitOpened.
 */
using System;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Configurations;
using Assets.scripts.Kernel.Payment;

namespace Assets.scripts.Kernel.Advertising
{
    /// <summary>
    /// Shows the banner and the interstitials as the "ads" configuration and the player's solved
    /// games allow, and none once the player has bought ads-free. A setting that the configuration
    /// lacks counts as off, a count as 0.
    /// </summary>
    public class AdManager
    {
        private static AdManager _instance;

        private readonly AdBanner _banner;
        private bool _bannerVisible;
        private bool _quitting;

        private AdManager()
        {
            // Marked done by the Loaded handler below whatever its result, so the blocking work
            // ends even if the banner fails to load.
            BlockingWorkStateManager.Instance.RegisterWork(BlockingWorkStateManager.WorkId.InitAdBanner);
            GameSettings.Instance.Changed += OnSettingsChanged;
            AdNetwork.InterstitialOpened += OnInterstitialOpened;
            // Loads the next interstitial after each close so one is ready for the next moment.
            AdNetwork.InterstitialClosed += AdNetwork.LoadInterstitial;
            _banner = AdNetwork.CreateBanner();
            _banner.Loaded += loaded => BlockingWorkStateManager.Instance.NotifyWorkDone(BlockingWorkStateManager.WorkId.InitAdBanner);
            _banner.Load();
            AdNetwork.LoadInterstitial();
        }

        public event EventHandler<AdVisibilityArgs> AdBannerVisibilityChanged;

        public event Action InterstitialOnQuitOpened;

        public static AdManager Instance
        {
            get { return _instance ?? (_instance = new AdManager()); }
        }

        public void ShowBannerIfAllowed()
        {
            // With the banner count at 5, four solved games keep the banner hidden and five show
            // it.
            if (GameSettings.Instance.DisplaysAds && IsOn(ConfigurationKeys.BannerEnable) && _banner.IsLoaded
                && GameSettings.Instance.GameSolvedCount >= Count(ConfigurationKeys.GameCountBanner))
            {
                SetBannerVisible(true);
            }
            else
            {
                HideBannerIfNeeded();
            }
        }

        public void HideBannerIfNeeded()
        {
            // Skips a banner that is already hidden, so no hide event fires without a change.
            if (_bannerVisible)
            {
                SetBannerVisible(false);
            }
        }

        public void ShowInterstitialOnStartIfAllowed()
        {
            ShowInterstitialIfAllowed(ConfigurationKeys.InterstitalOnStart, false);
        }

        public void ShowInterstitialBeforeGameIfAllowed()
        {
            ShowInterstitialIfAllowed(ConfigurationKeys.InterstitalBeforeGame, true);
        }

        public void ShowInterstitialAfterGameIfAllowed()
        {
            ShowInterstitialIfAllowed(ConfigurationKeys.InterstitalAfterGame, true);
        }

        /// <summary>
        /// True when an interstitial will show; InterstitialOnQuitOpened follows when it opens.
        /// </summary>
        public bool ShowInterstitialOnQuitIfAllowed()
        {
            // Set before the call so that an opened event raised inside ShowInterstitial counts as
            // the quit one; it is reset when nothing shows, so later interstitials stay silent.
            _quitting = true;
            var shown = ShowInterstitialIfAllowed(ConfigurationKeys.InterstitalOnQuit, false);
            _quitting = shown;
            return shown;
        }

        public void PurchaseAdFree()
        {
            if (PaymentManager.IsReady)
            {
                PaymentManager.Instance.PurchaseAdsFree();
            }
        }

        /// <summary>
        /// Interstitials before and after a game show only on every interval-th solved game.
        /// </summary>
        private bool ShowInterstitialIfAllowed(ConfigurationKeys moment, bool everyInterval)
        {
            var solved = GameSettings.Instance.GameSolvedCount;
            // At least 1 so the modulo never divides by zero; a missing interval gives 1, which
            // means every game.
            var interval = Math.Max(1, Count(ConfigurationKeys.InterstitalGameInterval));
            // With interval 3, solved counts of 3, 6 and 9 pass and 7 fails; the start and quit
            // moments skip this test.
            var allowed = GameSettings.Instance.DisplaysAds && IsOn(ConfigurationKeys.InterstitalEnable) && IsOn(moment)
                          && solved >= Count(ConfigurationKeys.GameCountInterstitial)
                          && (!everyInterval || solved % interval == 0)
                          && AdNetwork.IsInterstitialLoaded;
            if (allowed)
            {
                AdNetwork.ShowInterstitial();
            }
            return allowed;
        }

        private void SetBannerVisible(bool visible)
        {
            if (visible)
            {
                _banner.Show();
            }
            else
            {
                _banner.Hide();
            }
            _bannerVisible = visible;
            var changed = AdBannerVisibilityChanged;
            if (changed != null)
            {
                changed(this, new AdVisibilityArgs(visible));
            }
        }

        private void OnInterstitialOpened()
        {
            // Raised only while _quitting is set; other interstitials open without it.
            var quitOpened = InterstitialOnQuitOpened;
            if (_quitting && quitOpened != null)
            {
                quitOpened();
            }
        }

        private void OnSettingsChanged(object sender, GameSettings.ChangedEventArgs args)
        {
            // Only a switch of DisplaysAds to off is handled; turning ads back on shows nothing
            // until ShowBannerIfAllowed runs.
            if (args.SettingName == NameExtractor.Extract<IGameSettings>(gs => gs.DisplaysAds) && !GameSettings.Instance.DisplaysAds)
            {
                HideBannerIfNeeded();
            }
        }

        private static bool IsOn(ConfigurationKeys key)
        {
            // A case-insensitive "true" is on; any other text or a null value is off.
            return string.Equals(Value(key), "true", StringComparison.OrdinalIgnoreCase);
        }

        private static int Count(ConfigurationKeys key)
        {
            // A null from IntegerParse counts as 0.
            return ConfigurationsManager.IntegerParse(Value(key)) ?? 0;
        }

        private static string Value(ConfigurationKeys key)
        {
            return ConfigurationsManager.Current.GetValue(ConfigurationGroups.Ads.GetCustomText(), key.GetCustomText(), value => value);
        }
    }
}
