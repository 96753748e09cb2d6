/*
 * Gives the app one shared payment backend: the first read of Instance creates an Android payment
 * object and caches it in a static field, and IsReady reports whether that backend has finished
 * loading its store data successfully.
 */
namespace Assets.scripts.Kernel.Payment
{
    using global::Kernel.Payment;

    public class PaymentManager
    {
        private static PaymentBase _payment;
        #region Constructors and Destructors

        /// <summary>
        /// The private constructor blocks instantiation, so callers only use the static members.
        /// </summary>
        private PaymentManager()
        {
        }

        #endregion

        #region Public Properties

        public static PaymentBase Instance
        {
            get
            {
                if (_payment == null)
                {
                    _payment = new AndroidPayment();
                }
                return _payment;
            }
        }

        public static bool IsSupported
        {
            get
            {
                return Instance != null;
            }
        }

        /// <summary>
        /// True only after the backend's Load has ended in SuccessfullyInitialized, not while it is
        /// loading or after it failed.
        /// </summary>
        public static bool IsReady
        {
            get
            {
                return IsSupported && (Instance.CurrentState == PaymentBase.State.SuccessfullyInitialized);
            }
        }

        #endregion
    }
}
