/*
 * A modal sign-in dialog that wires its Facebook, Twitter and close buttons on awake and raises
 * Closed whenever it hides itself. The Facebook path is a chain of callbacks. The click subscribes
 * to init completion and starts init. Init completion swaps in login handlers and starts login.
 * Each login outcome detaches its handler and closes the dialog. The Facebook button is disabled
 * while connecting and re-enabled whenever the dialog is disabled.
 */
using System;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Social;
using UnityEngine.UI;

namespace Assets.scripts
{
    /// <summary>
    /// Sign-in pop-up. The Facebook and Twitter buttons get click handlers here.
    /// </summary>
    public class SocialDialog : ModalDialog
    {
        /// <summary>
        /// 'Connecting, please wait...!'
        /// </summary>
        private const string WaitingMessage = "Connecting, please wait...!";
        /// <summary>
        /// 'You are already logged in'
        /// </summary>
        private const string AlreadyLoggedInMessage = "You are already logged in";

        private FacebookConnector _facebookConnector;

        private Twitter _twitter;

        public event EventHandler Closed;

        public Button CloseButton;
        public Button FacebookButton;
        public Button TwitterButton;
        public Button InstagramButton;

        public Text Message;

        protected override void OnAwake()
        {
            base.OnAwake();
            FacebookButton.onClick.AddListener(FacebookLoginButtonClick);
            TwitterButton.onClick.AddListener(TwitterLoginButtonClick);
            // Close deactivates the object, which runs OnDisable, and then raises Closed.
            CloseButton.onClick.AddListener(Close);
            _facebookConnector = new FacebookConnector();
            _twitter = new Twitter();
        }

        private void OnEnable()
        {
            EnableModalDialog();
            Message.text = "Log in with an existing account to keep your playing histories across devices and installations. It only takes a few seconds :-).";
        }

        private void OnDisable()
        {
            DisableModalDialog();
            // Undoes the disabling done during a Facebook attempt, so a reopened dialog allows
            // another try.
            FacebookButton.enabled = true;
        }

        void OnDestroy()
        {
            Message.text = "Log in with an existing account to keep your playing histories across devices and installations. It only takes a few seconds :-).";
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
            // Raised after deactivation, so handlers see the dialog already hidden and OnDisable
            // already run.
            OnClosed();
        }

        protected virtual void OnClosed()
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler unsubscribes in between.
            EventHandler e = Closed;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        private void FacebookLoginButtonClick()
        {
            JPLog.Debug("FacebookLoginButtonClick");
            if (!_facebookConnector.IsLoggedIn())
            {

                Message.text = WaitingMessage;
                FacebookButton.enabled = false;
                // Subscribing before Init lets the callback chain continue in OnInitCompleted.
                _facebookConnector.OnInitCompleted += OnInitCompleted;//OnLoginCompleted connected to later
                _facebookConnector.Init();
                JPLog.Debug("Init");
            }
            else
            {
                AppNotification.Current.Info(this, AlreadyLoggedInMessage);
                Close();
            }
        }

        private void TwitterLoginButtonClick()
        {
            JPLog.Debug("TwitterLoginButtonClick");
            // Login is started and the dialog closed at once, without waiting for a result.
            _twitter.Init();
            _twitter.Login();
            Close();
        }

        private void OnInitCompleted()
        {
            JPLog.Debug("OnInitCompleted");
            // Assigning null drops every subscriber, not only this one.
            _facebookConnector.OnInitCompleted = null;//don't need the init notification anymore
            // Failure uses plain assignment, replacing any earlier handler, while completion is
            // added with +=.
            _facebookConnector.OnLoginFailed = OnLoginFailed;
            _facebookConnector.OnLoginCompleted += OnLoginCompleted;
            _facebookConnector.Login();
        }

        private void OnLoginCompleted()
        {
            JPLog.Debug("OnLoginCompleted");
            _facebookConnector.OnLoginCompleted = null;//don't need the OnLoginCompleted notification anymore
            Close();
        }

        private void OnLoginFailed()
        {
            JPLog.Debug("OnLoginFailed");
            // Closes before the notification, so the message appears with the dialog already
            // hidden.
            Close();
            AppNotification.Current.Info(this,"Login was not successful");
            _facebookConnector.OnLoginFailed = null;
        }
    }
}
