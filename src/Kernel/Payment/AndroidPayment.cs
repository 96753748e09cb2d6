/*
 * Puts the Android in-app billing plugin behind PaymentBase. Load registers the store ids, starts
 * an optional timeout timer and opens the store. Once billing setup succeeds it requests product
 * details, and when they arrive it copies prices and past purchases onto the shared product models
 * and reports success. Each step subscribes to the plugin's static events just before it needs
 * them and unsubscribes once it has run. The timeout handler removes both handlers and reports
 * failure, so a late store reply is ignored. Purchase callbacks are connected once in the
 * constructor and decide, from the SKU, whether a photo pack or the ads-free item was bought.
 */
namespace Kernel.Payment
{
    using System;
    using System.Linq;
    using System.Text;
    using Assets.scripts.Kernel.Common;
    using Assets.scripts.Kernel.Products;
    using global::Kernel.Products;

    public class AndroidPayment : PaymentBase
    {
        #region Fields

        private const string LicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

        private System.Timers.Timer _timer;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// These handlers are attached for the object's whole life, outside any Load call, so
        /// purchase results are handled even after loading.
        /// </summary>
        public AndroidPayment()
        {
            AndroidInAppPurchaseManager.ActionProductPurchased += this.OnProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += this.OnProductConsumed;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Needs at least one pack id. Each id becomes a store SKU such as "pp_12", and the
        /// ads-free SKU is added when asked for. A null or non-positive timeout starts no timer, so
        /// loading waits as long as the store takes.
        /// </summary>
        public override void Load(int[] photoPackIds, bool includesAdsFree, TimeSpan? timeout = null)
        {
            if (photoPackIds == null)
            {
                throw new ArgumentNullException("photoPackIds");
            }

            if (!photoPackIds.Any())
            {
                throw new ArgumentException("At least one Product-Id must be given.", "photoPackIds");
            }

            // The setup handler is attached before loadStore so the plugin's setup reply cannot be
            // missed.
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += this.OnBillingConnected;
            // Clears the plugin's product list first so SKUs from an earlier Load do not build up.
            Manager.ClearProducts();
            foreach (var photoPackId in photoPackIds)
            {
                var storeId = PhotoPackProductParser.BuildPhotoPackInStoreId(photoPackId);
                Manager.addProduct(storeId);
            }

            if (includesAdsFree)
            {
                Manager.addProduct(ProductInfoParser.AddsFreeInStoreId);
            }

            if (timeout != null)
            {
                if (timeout.Value.TotalMilliseconds > 0)
                {
                    // Example: a 5-second timeout gives a 5000 ms timer that reports failure
                    // unless product retrieval finishes first.
                    this._timer = new System.Timers.Timer(timeout.Value.TotalMilliseconds);
                    this._timer.Elapsed += this.TimerOnElapsed;
                    this._timer.Start();
                }
            }

            Manager.loadStore(LicenseKey);
        }

        /// <summary>
        /// Throws unless loading has ended in success, including while loading is still in progress
        /// or after it failed; the result arrives through OnProductPurchased.
        /// </summary>
        public override void PurchasePhotoPack(int packId)
        {
            if (this.CurrentState != State.SuccessfullyInitialized)
            {
                throw new InvalidOperationException("Please call Load() first.");
            }

            var storeId = PhotoPackProductParser.BuildPhotoPackInStoreId(packId);
            Manager.purchase(storeId);
        }

        public override void PurchaseAdsFree()
        {
            if (this.CurrentState != State.SuccessfullyInitialized)
            {
                throw new InvalidOperationException("Please call Load() first.");
            }

            Manager.purchase(ProductInfoParser.AddsFreeInStoreId);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shorthand for the plugin's singleton.
        /// </summary>
        private static AndroidInAppPurchaseManager Manager
        {
            get
            {
                return AndroidInAppPurchaseManager.instance;
            }
        }

        /// <summary>
        /// Detaches itself so a second setup reply is ignored. Only a successful setup goes on to
        /// request product details.
        /// </summary>
        private void OnBillingConnected(BillingResult result)
        {
            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= this.OnBillingConnected;
            if (result.isSuccess)
            {
                AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += this.OnRetrieveProductsFinised;
                Manager.retrieveProducDetails();
            }
        }

        private void OnRetrieveProductsFinised(BillingResult result)
        {
            // The timer is stopped before reporting, so it does not also report a failure after
            // this result.
            if (this._timer != null)
            {
                DisposeTimer();
            }

            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= this.OnRetrieveProductsFinised;
            if (result.isSuccess)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(string.Format("Total Available Items: {0}; Total Purchased Items: {1}", Manager.inventory.products.Count, Manager.inventory.purchases.Count));
                // Each listed product gets its price and store text through the parser chosen by
                // its SKU; each past purchase is then attached to its product model.
                foreach (var product in Manager.inventory.products)
                {
                    var productDetails = ProductInfoParser.Create(product.SKU);
                    productDetails.AssignProduct(product);

                    stringBuilder.AppendLine(string.Format("PRODUCT: {0} {1} {2} {3}", product.SKU, product.price, product.priceAmountMicros, product.priceCurrencyCode));
                }

                foreach (var purchase in Manager.inventory.purchases)
                {
                    var productDetails = ProductInfoParser.Create(purchase.SKU);
                    productDetails.AssignPurchase(purchase);

                    stringBuilder.AppendLine(string.Format("PURCHASE: {0} {1} {2} {3}",
                        purchase.orderId, purchase.SKU, purchase.time, purchase.packageName));
                }

                JPLog.Debug("Payment - Summary: " + stringBuilder);

                this.OnLoaded(true);
            }
            else
            {
                this.OnLoaded(false);
            }
        }

        /// <summary>
        /// Both loading handlers are detached before failure is reported, so a store reply that
        /// comes after the timeout cannot report a second result.
        /// </summary>
        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            this.DisposeTimer();
            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= this.OnBillingConnected;
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= this.OnRetrieveProductsFinised;
            this.OnLoaded(false);
        }

        /// <summary>
        /// Expects a live timer; the callers only reach here while one exists.
        /// </summary>
        private void DisposeTimer()
        {
            this._timer.Stop();
            this._timer.Dispose();
            this._timer = null;
        }

        /// <summary>
        /// Store purchase times are milliseconds since the Unix epoch in UTC; for example,
        /// 86,400,000 gives exactly one day after the epoch.
        /// </summary>
        private static DateTime ConvertUnixTimeToUtc(long mil)
        {
            var dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dateTime = dateTime.AddMilliseconds(mil);
            return dateTime;
        }

        private void OnProductPurchased(BillingResult result)
        {
            if (result.isSuccess)
            {
                var productDetails = ProductInfoParser.Create(result.purchase.SKU);
                var productModel = productDetails.AssignPurchase(result.purchase);
                // The parser type shows what was bought; the model is cast with as, so the event
                // can carry null if no matching model was found.
                if (productDetails is PhotoPackProductParser)
                {
                    this.OnPhotoPackPurchased(productModel as PhotoPackInfo);
                }
                else if (productDetails is AdsFreeProductParser)
                {
                    this.OnAdsFreePurchased(productModel as AdsFreeInfo);
                }
            }
            else
            {
                this.OnPurchasingFailed(null, result.message);
            }

            JPLog.Debug("Payment - Purchased: " + result.isSuccess + " " + result.purchase.SKU);
        }

        private void OnProductConsumed(BillingResult result)
        {
        }

        private static void Log(string requestName, BillingResult result)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Is Success: " + result.isSuccess);
            stringBuilder.AppendLine("Returned Code: " + result.response);
            stringBuilder.AppendLine("Error Message: " + result.message);

            AndroidMessage.Create(requestName, stringBuilder.ToString());
        }
        #endregion

        /// <summary>
        /// Chooses how a store SKU is mapped onto the shared product models, and copies store
        /// product and purchase data into the model types.
        /// </summary>
        private abstract class ProductInfoParser
        {
            public const string AddsFreeInStoreId = "adsfree";

            /// <summary>
            /// The ads-free SKU is matched ignoring case; every other SKU is treated as a photo
            /// pack.
            /// </summary>
            public static ProductInfoParser Create(string sku)
            {
                if (string.Equals(sku, AddsFreeInStoreId, StringComparison.OrdinalIgnoreCase))
                {
                    return new AdsFreeProductParser();
                }
                else
                {
                    return new PhotoPackProductParser();
                }
            }

            protected static SellInfo CreateSellInfo(GoogleProductTemplate product)
            {
                return new SellInfo
                {
                    ProductInStoreId = product.SKU,
                    Price = product.price,
                    PriceAmountMicros = product.priceAmountMicros,
                    CurrencyCode = product.priceCurrencyCode,
                    Title = product.title,
                    Description = product.description
                };
            }

            protected static PurchaseInfo CreatePurchaseInfo(GooglePurchaseTemplate purchase)
            {
                return new PurchaseInfo
                {
                    OrderId = purchase.orderId,
                    PurchasedOn = AndroidPayment.ConvertUnixTimeToUtc(purchase.time),
                    ExtraInfo = purchase.developerPayload,
                    Token = purchase.token,
                    Signature = purchase.signature,
                    PackageName = purchase.packageName
                };
            }

            public abstract void AssignProduct(GoogleProductTemplate product);

            public abstract ProductInfo AssignPurchase(GooglePurchaseTemplate purchase);
        }

        private class PhotoPackProductParser : ProductInfoParser
        {
            private const string PhotoPackInStoreIdPrefix = "pp";

            /// <summary>
            /// Example: SKU "pp_12" splits into "pp" and "12", so pack 12 gets the price. Single
            /// throws if no pack, or more than one, has that id, and int.Parse throws on a
            /// non-numeric tail. SKUs without the "pp" prefix are skipped.
            /// </summary>
            public override void AssignProduct(GoogleProductTemplate product)
            {
                var identifier = product.SKU.Split('_').ToArray();
                if (string.Equals(identifier[0], PhotoPackInStoreIdPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    var packId = int.Parse(identifier[1]);
                    var packInfo = ProductsManager.Current.PhotoPacks.Single(pp => pp.PackInfo.Id == packId);
                    packInfo.SellInfo = CreateSellInfo(product);
                }
            }

            /// <summary>
            /// Uses the same SKU parsing as AssignProduct; returns the updated pack model, or null
            /// when the SKU has no "pp" prefix.
            /// </summary>
            public override ProductInfo AssignPurchase(GooglePurchaseTemplate purchase)
            {
                var identifier = purchase.SKU.Split('_').ToArray();
                if (string.Equals(identifier[0], PhotoPackInStoreIdPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    var packId = int.Parse(identifier[1]);
                    var packInfo = ProductsManager.Current.PhotoPacks.Single(pp => pp.PackInfo.Id == packId);
                    packInfo.PurchaseInfo = CreatePurchaseInfo(purchase);
                    return packInfo;
                }
                return null;
            }

            /// <summary>
            /// Builds the SKU that AssignProduct and AssignPurchase parse back: pack 12 becomes
            /// "pp_12".
            /// </summary>
            public static string BuildPhotoPackInStoreId(int photoPackId)
            {
                return string.Format("{0}_{1}", PhotoPackInStoreIdPrefix, photoPackId);
            }
        }

        private class AdsFreeProductParser : ProductInfoParser
        {
            public override void AssignProduct(GoogleProductTemplate product)
            {
                ProductsManager.Current.AdsFreeInfo.SellInfo = CreateSellInfo(product);
            }

            /// <summary>
            /// Returns null and leaves the settings unchanged when there is no ads-free model.
            /// </summary>
            public override ProductInfo AssignPurchase(GooglePurchaseTemplate purchase)
            {
                var adsFreeInfo = ProductsManager.Current.AdsFreeInfo;
                if (adsFreeInfo == null)
                {
                    return null;
                }
                
                adsFreeInfo.PurchaseInfo = CreatePurchaseInfo(purchase);
                // PurchaseInfo was just set to a new object, so this switches ads off.
                GameSettings.Instance.DisplaysAds = adsFreeInfo.PurchaseInfo == null;
                return adsFreeInfo;
            }
        }
    }
}
