/*
 * These tests start the Main scene through MainSceneLoader and wait for its blocking work to
 * finish. Each start is checked against the configurations, packs, prices and images it loads. One
 * test restarts with PUZZLE_OFFLINE set and expects packs and some configuration values from the
 * cache, then restarts with it unset under Service.WebPageServer. Another checks a premium pack's
 * store price and that buying it fails. The last loads a thumbnail once from the service and again
 * from the image cache after the service is disposed.
 */
using System;
using System.IO;
using System.Linq;
using Assets.scripts;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Configurations;
using Assets.scripts.Kernel.Payment;
using Assets.scripts.Kernel.Products;
using Assets.scripts.Kernel.Tasks;
using Kernel.Payment;
using Kernel.Products;
using UnityEngine;
using Xunit;

namespace Puzzle.Tests
{
    public class StartTests
    {
        /// <summary>The Main scene's start, as the scene holds it; true when both blocking works ended.</summary>
        public static bool Start()
        {
            // The assertion right after Build shows the blocking work is still pending. StepUntil
            // then returns whether it finished before stepping stopped.
            Player.Build(() => Fresh.Add<MainSceneLoader>("MainSceneLoader"));
            Assert.False(BlockingWorkStateManager.Instance.IsAllWorksFinished());
            return Player.StepUntil(BlockingWorkStateManager.Instance.IsAllWorksFinished);
        }

        [Fact]
        public void StartLoadsConfigurationsAndPacksAndStartsAgainOfflineFromTheCache()
        {
            using (var fresh = new Fresh())
            using (new Service())
            {
                Assert.True(Start());
                // The expected second view name keeps its leading space, so the comma parser
                // splits without trimming.
                Assert.Equal(new[] { "StartView", " DetailView" }, ConfigurationsManager.Current.GetValue(
                    ConfigurationGroups.Ads.GetCustomText(), ConfigurationKeys.BannerDisableViews.GetCustomText(), ConfigurationsManager.CommaStringArrayParser));
                Assert.Equal(2, ConfigurationsManager.Current.GetValue("ads", "interstitial_game_interval", ConfigurationsManager.IntegerParse));
                Assert.Equal(new[] { 1, 2 }, ProductsManager.Current.DisplayablePacks.Select(p => p.PackInfo.Id));
                Assert.True(File.Exists(Path.Combine(fresh.DataPath, "_CachedPhotoInfos.json")));

                // Resetting the player and forgetting singletons makes the next Start run from
                // scratch, while the files under fresh.DataPath remain.
                Player.Reset();
                Fresh.ForgetSingletons();
                // This environment variable is process-wide, which is why it is cleared again
                // before the third start.
                Environment.SetEnvironmentVariable("PUZZLE_OFFLINE", "1");
                Assert.True(Start());
                Assert.Equal(new[] { 1, 2 }, ProductsManager.Current.PhotoPacks.Select(p => p.PackInfo.Id));
                // Offline, the interstitial interval is null while game_count_banner still reads
                // 2, and the packs still come back.
                Assert.Null(ConfigurationsManager.Current.GetValue("ads", "interstitial_game_interval", ConfigurationsManager.IntegerParse));
                Assert.Equal(2, ConfigurationsManager.Current.GetValue("ads", "game_count_banner", ConfigurationsManager.IntegerParse));

                Player.Reset();
                Fresh.ForgetSingletons();
                Environment.SetEnvironmentVariable("PUZZLE_OFFLINE", null);
                using (Service.WebPageServer())
                {
                    Assert.True(Start());
                }
                Assert.Equal(new[] { 1, 2 }, ProductsManager.Current.PhotoPacks.Select(p => p.PackInfo.Id));
                Assert.Equal(2, ConfigurationsManager.Current.GetValue("ads", "game_count_banner", ConfigurationsManager.IntegerParse));
            }
        }

        [Fact]
        public void PremiumPackGetsItsStorePriceAndCannotBeBought()
        {
            using (new Fresh())
            using (new Service())
            {
                Assert.True(Start());
                var free = ProductsManager.Current.PhotoPacks[0];
                var premium = ProductsManager.Current.PhotoPacks[1];
                Assert.True(free.CanAccess);
                Assert.Equal("$2.99", premium.SellInfo.Price);
                // PriceAmountMicros is in millionths, so 2.99 × 1,000,000 = 2,990,000.
                Assert.Equal(2990000, premium.SellInfo.PriceAmountMicros);
                Assert.False(premium.CanAccess);
                Assert.Equal(25, premium.PackInfo.PercentDiscounted());
                Assert.Equal(3, premium.PackInfo.DaysLeft);

                string error = null;
                // Failure arrives through the PurchasingFailed event, and the test expects it to
                // be raised before PurchasePhotoPack returns.
                PaymentManager.Instance.PurchasingFailed += (sender, args) => error = args.Error;
                PaymentManager.Instance.PurchasePhotoPack(premium.PackInfo.Id);

                Assert.NotNull(error);
                Assert.False(premium.IsPurchased);
                Assert.False(premium.CanAccess);
            }
        }

        [Fact]
        public void ThumbnailIsDownloadedOnceThenServedFromTheImageCache()
        {
            using (new Fresh())
            {
                // The service is not in a using block so that it can be disposed partway through
                // the test. The second load then has to be served from the cache.
                var service = new Service();
                Assert.True(Start());
                var image = ProductsManager.Current.PhotoPacks.GetImageData(3);
                var runner = Fresh.Add<JigsawBehaviour>("Runner");

                Assert.Equal(75, Load(new LoadThumbnailTask(image), runner).width);
                // Only the thumbnail is cached, not the origin image.
                Assert.True(ImagesManager.Current.IsThumbnailCached(3));
                Assert.False(ImagesManager.Current.IsOriginCached(3));

                service.Dispose();
                Assert.Equal(75, Load(new LoadThumbnailTask(image), runner).width);
            }
        }

        public static Texture2D Load(LoadPhotoTask task, JigsawBehaviour runner)
        {
            var ended = false;
            // The handler is attached before the coroutine starts, so an end that happens during
            // ExecuteCoroutine is still seen.
            task.Ended += (sender, args) => ended = true;
            task.ExecuteCoroutine(runner);
            Assert.True(Player.StepUntil(() => ended));
            return task.Result;
        }
    }
}
