/*
 * Checks when the ads banner and interstitials appear as the main scene is driven through Play and
 * Player. StartWithAds starts the scene and counts the interstitials that AdNetwork reports in a
 * static counter. Configure rewrites the live ads configuration mid-test, so the next view change
 * or ad request follows the new value. The banner counts as shown when RemoveAdsPanel is shown.
 */
using System.Linq;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Configurations;
using UnityEngine;
using Xunit;

namespace Puzzle.Tests
{
    public class AdTests
    {
        private static int _interstitials;

        private static bool BannerShown
        {
            get { return Play.Shown("RemoveAdsPanel"); }
        }

        private static void StartWithAds()
        {
            Play.StartMain();
            _interstitials = 0;
            // Counting starts only after StartMain, so interstitials opened while the main scene
            // starts up are not counted.
            AdNetwork.InterstitialOpened += () => _interstitials++;
        }

        /// <summary>The service's ads configuration with some values changed.</summary>
        private static void Configure(params string[] changes)
        {
            var ads = ConfigurationsManager.Current;
            // Only these ten keys are read and loaded back, and the identity converter keeps each
            // value as its raw string.
            var keys = new[] { "banner_enable", "banner_disable_views", "game_count_banner", "game_count_interstitial", "interstitial_enable", "interstitial_on_start", "interstitial_before_game", "interstitial_after_game", "interstitial_on_quit", "interstitial_game_interval" };
            var values = keys.ToDictionary(k => k, k => ads.GetValue("ads", k, v => v));
            foreach (var change in changes)
            {
                // The text before the first '=' is the key and the text up to any second '=' is
                // the value, so "game_count_banner=3" stores "3"; a change with no '=' throws.
                values[change.Split('=')[0]] = change.Split('=')[1];
            }
            ads.Load(values.Select(v => new Configuration("ads", v.Key, v.Value)).ToArray());
        }

        [Fact]
        public void BannerShowsOnAllowedViewsOnlyAndNotUnderADialog()
        {
            using (new Fresh())
            using (new Service())
            {
                StartWithAds();
                // There is no banner before login. A guest login brings it up with the main view's
                // placeholder, a dialog or a pack view hides it, and going back shows it again.
                Assert.False(BannerShown);
                Play.AsGuest();
                Assert.True(BannerShown);
                Assert.True(Play.Shown("MainView/AdsPlaceHolder"));

                Play.Click("SocialButton");
                Assert.False(BannerShown);
                Play.Click("SocialDialog/CloseButton");
                Assert.True(BannerShown);

                Play.Click("AllPacks");
                Play.Click("Grid/0/Pack");
                Assert.False(BannerShown);
                Player.PressKey(KeyCode.Escape);
                Player.Step(2);
                Assert.True(BannerShown);

                // Requiring three solved games while none are solved hides the banner at the next
                // view change; once the count is 3, the following view change shows it again.
                Configure("game_count_banner=3");
                Play.Click("PuzzlesButton");
                Assert.False(BannerShown);
                GameSettings.Instance.GameSolvedCount = 3;
                Play.Click("SettingsButton");
                Assert.True(BannerShown);
            }
        }

        [Fact]
        public void WithoutTheServiceTheBuiltInDefaultsHoldAdsBackForTwoGames()
        {
            using (new Fresh())
            {
                // Starting and stopping the service at once leaves the game without it, so the
                // built-in values apply: with no solved games there is no interstitial and no
                // banner.
                new Service().Dispose();
                StartWithAds();
                Play.AsGuest();
                Assert.Equal(0, _interstitials);
                Assert.False(BannerShown);
            }
        }

        [Fact]
        public void ConfiguredBannerListHoldsAfterAGame()
        {
            using (new Fresh())
            using (new Service(c => c.Replace("StartView, DetailView", "StartView, PackView")))
            {
                StartWithAds();
                Play.AsGuest();
                Play.Click("AllPacks");
                Assert.False(BannerShown);

                // Quitting a game and logging in again must keep that edited list in force.
                Play.QuitGame("own.jpg");
                Play.AsGuest();
                Play.Until(() => Play.Shown("MainView"));
                Assert.True(BannerShown);
                Play.Click("AllPacks");
                Assert.False(BannerShown);
            }
        }

        [Fact]
        public void InterstitialsFollowTheirSwitchesAndTheSolvedGames()
        {
            using (new Fresh())
            using (new Service())
            {
                StartWithAds();
                var ads = AdManager.Instance;
                // With no solved games there is no start interstitial and with one there is. The
                // before-game and after-game interstitials need two solved games, which takes the
                // count from 1 to 3.
                ads.ShowInterstitialOnStartIfAllowed();
                Assert.Equal(0, _interstitials);

                GameSettings.Instance.GameSolvedCount = 1;
                ads.ShowInterstitialOnStartIfAllowed();
                Assert.Equal(1, _interstitials);
                ads.ShowInterstitialBeforeGameIfAllowed();
                ads.ShowInterstitialAfterGameIfAllowed();
                Assert.Equal(1, _interstitials);

                GameSettings.Instance.GameSolvedCount = 2;
                ads.ShowInterstitialBeforeGameIfAllowed();
                ads.ShowInterstitialAfterGameIfAllowed();
                Assert.Equal(3, _interstitials);

                Configure("interstitial_after_game=false");
                ads.ShowInterstitialAfterGameIfAllowed();
                Assert.Equal(3, _interstitials);
                // Turning interstitial_enable off also stops the start interstitial, even though
                // its own switch is unchanged.
                Configure("interstitial_enable=false");
                ads.ShowInterstitialOnStartIfAllowed();
                Assert.Equal(3, _interstitials);
            }
        }

        [Fact]
        public void NoAdsAtAllWhenAdsAreOff()
        {
            using (new Fresh())
            using (new Service())
            {
                // Ads switched off outweigh two solved games: there is no banner, no ad-free frame
                // and no interstitial.
                GameSettings.Instance.DisplaysAds = false;
                GameSettings.Instance.GameSolvedCount = 2;
                StartWithAds();
                Play.AsGuest();
                Assert.False(BannerShown);
                Assert.False(Play.Shown("AdFreeFrame"));
                AdManager.Instance.ShowInterstitialBeforeGameIfAllowed();
                Assert.Equal(0, _interstitials);
            }
        }

        [Fact]
        public void QuitWaitsForTheQuitInterstitialWhenOneShows()
        {
            using (new Fresh())
            using (new Service())
            {
                // One solved game is enough for the quit interstitial, and the quit is still
                // requested in the same step.
                GameSettings.Instance.GameSolvedCount = 1;
                StartWithAds();
                Player.PressKey(KeyCode.Escape);
                Player.Step();
                Assert.Equal(1, _interstitials);
                Assert.True(Player.QuitRequested);

                // Restarts in the same data folder without a new Fresh, then turns the quit
                // interstitial off.
                Player.Reset();
                Fresh.ForgetSingletons();
                StartWithAds();
                Configure("interstitial_on_quit=false");
                Player.PressKey(KeyCode.Escape);
                Player.Step();
                Assert.Equal(0, _interstitials);
                Assert.True(Player.QuitRequested);
            }
        }

        [Fact]
        public void AdsFreeIsRefusedWhileTheStoreAnswersUnpaidAndEndsAdsWhenBought()
        {
            using (new Fresh())
            using (new Service())
            {
                StartWithAds();
                Play.AsGuest();
                // While the store answers unpaid, the click leaves ads, the ad-free frame and the
                // banner in place.
                Play.Click("AdFreeButton");
                Assert.True(GameSettings.Instance.DisplaysAds);
                Assert.True(Play.Shown("AdFreeFrame"));
                Assert.True(BannerShown);

                // Completing the adsfree purchase turns ads off, and two frames later the frame
                // and the banner are gone.
                AndroidInAppPurchaseManager.instance.CompletePurchaseInTest("adsfree");
                Player.Step(2);
                Assert.False(GameSettings.Instance.DisplaysAds);
                Assert.False(Play.Shown("AdFreeFrame"));
                Assert.False(BannerShown);
            }
        }
    }
}
