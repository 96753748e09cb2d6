/*
 * Base class for platform payment backends. It tracks the loading state and raises the purchase
 * events. The parameterless Load collects the active pack ids, marks loading as started, reads an
 * optional timeout from configuration and passes everything to the platform's Load. The subclass
 * reports the outcome through OnLoaded, which sets the final state, and reports purchases through
 * the protected raise methods.
 */
namespace Kernel.Payment
{
    using System;
    using System.Linq;
    using Assets.scripts.Kernel.Common;
    using Assets.scripts.Kernel.Configurations;
    using Assets.scripts.Kernel.Products;

    public abstract class PaymentBase : AsyncLoadable
    {
        #region Fields

        private State _currentState = State.NotInitializedYet;
        #endregion

        #region Constructors and Destructors

        protected PaymentBase()
        {
        }

        #endregion

        #region Public Events

        public event EventHandler<ProductPurchasedEventArgs<PhotoPackInfo>> PhotoPackPurchased;

        public event EventHandler<ProductPurchasedEventArgs<AdsFreeInfo>> AdsFreePurchased;

        public event EventHandler<ProductPurchasedEventArgs<ProductInfo>> PurchasingFailed;

        #endregion

        #region Public Properties

        /// <summary>
        /// Every change is written to the debug log; only this class can set it.
        /// </summary>
        public State CurrentState
        {
            get
            {
                return this._currentState;
            }

            private set
            {
                this._currentState = value;
                JPLog.Debug("Payment - State is changed to: " + value);
            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Only this overload sets BeingInitialized; calling the abstract Load directly leaves the
        /// state unchanged until OnLoaded runs.
        /// </summary>
        public void Load()
        {
            var photoPackIds = ProductsManager.Current.PhotoPacks
                .Where(pp => pp.PackInfo.IsActive)
                .Select(pp => pp.PackInfo.Id).ToArray();
            this.CurrentState = State.BeingInitialized;
            // A missing config value gives null and so no timeout; a value of 5000 becomes a
            // 5-second TimeSpan.
            var timeout = ConfigurationsManager.Current.GetValue<int?>(ConfigurationGroups.Payments.GetCustomText(), ConfigurationKeys.PaymentsApiConnectionTimeoutInMs.GetCustomText(), ConfigurationsManager.IntegerParse);
            this.Load(photoPackIds, true, timeout.HasValue ? TimeSpan.FromMilliseconds(timeout.Value) : (TimeSpan?)null );
        }

        public abstract void Load(int[] photoPackIds, bool includesAdsFree, TimeSpan? timeout = default(TimeSpan?));

        public abstract void PurchasePhotoPack(int packId);

        public abstract void PurchaseAdsFree();

        #endregion

        #region Methods

        /// <summary>
        /// The state is set before calling the base, so anything that runs during the base
        /// notification already sees the final state.
        /// </summary>
        protected override void OnLoaded(bool isSuccess)
        {
            this.CurrentState = isSuccess ? State.SuccessfullyInitialized : State.FailedInitialized;
            base.OnLoaded(isSuccess);
        }

        protected virtual void OnPhotoPackPurchased(PhotoPackInfo photoPack)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null call.
            var packPurchased = this.PhotoPackPurchased;
            if (packPurchased != null)
            {
                packPurchased(this, new ProductPurchasedEventArgs<PhotoPackInfo>(photoPack));
            }
        }

        protected virtual void OnAdsFreePurchased(AdsFreeInfo adsFree)
        {
            var adsFreePurchased = this.AdsFreePurchased;
            if (adsFreePurchased != null)
            {
                adsFreePurchased(this, new ProductPurchasedEventArgs<AdsFreeInfo>(adsFree));
            }
        }

        /// <summary>
        /// The product may be null; the Android backend passes null and the store's message.
        /// </summary>
        protected virtual void OnPurchasingFailed(ProductInfo product, string error)
        {
            var purchasingFailed = this.PurchasingFailed;
            if (purchasingFailed != null)
            {
                purchasingFailed(this, new ProductPurchasedEventArgs<ProductInfo>(product, error));
            }
        }

        #endregion

        /// <summary>
        /// Loading runs NotInitializedYet, then BeingInitialized, then SuccessfullyInitialized or
        /// FailedInitialized; purchases need SuccessfullyInitialized.
        /// </summary>
        public enum State
        {
            NotInitializedYet,
            BeingInitialized,
            SuccessfullyInitialized,
            FailedInitialized
        }
    }
}
