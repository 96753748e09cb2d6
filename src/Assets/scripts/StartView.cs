/*
 * Start screen that shows the login buttons when GameSettings has no user, and a single Play
 * button otherwise. Guest play only opens the login reminder dialog. Facebook play registers a
 * blocking work item and initialises a connector. When init completes, the work is reported done
 * and a login starts; success or failure both lead to Play. Play opens MainView at once if every
 * blocking work is finished, else shows the loading indicator and waits for the AllFinished event.
 */
using System;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts
{
    public class StartView : JigsawBehaviour
    {
        private ViewToggle _viewToggle;
        public Button PlayAsGuestButton;
        public Button PlayFacebookButtton;
        public Button PlayButton;
        public GameObject LoginButtons;
        protected override void OnAwake()
        {
            base.OnAwake();
            // Looked up once at awake; PlayAsGuest, Play and the finish handler all depend on a
            // ViewToggle being present in the scene.
            _viewToggle = FindObjectOfType<ViewToggle>();
            PlayAsGuestButton.onClick.AddListener(PlayAsGuest);
            PlayFacebookButtton.onClick.AddListener(PlayWithFacebook);
            PlayButton.onClick.AddListener(Play);
        }

        private void OnEnable()
        {
            // Runs each time ShowView activates this view, so the buttons follow the current user
            // rather than the state at awake.
            if (GameSettings.Instance.User != null)
            {
                LoginButtons.SetActive(false);
                PlayButton.gameObject.SetActive(true);
            }
            else
            {
                LoginButtons.SetActive(true);
                PlayButton.gameObject.SetActive(false);
            }
        }

        public void PlayWithFacebook()
        {
            // Registered before Init, so IsAllWorksFinished stays false until OnInitCompleted
            // reports this work done.
            BlockingWorkStateManager.Instance.RegisterWork(BlockingWorkStateManager.WorkId.InitFacebook);
            _connector = new FacebookConnector
            {
                OnInitCompleted = OnInitCompleted
            };
            _connector.Init();
        }

        private void PlayAsGuest()
        {
            _viewToggle.ShowLoginReminderDialog();
        }

        private FacebookConnector _connector;
        private void OnInitCompleted()
        {
            BlockingWorkStateManager.Instance.NotifyWorkDone(BlockingWorkStateManager.WorkId.InitFacebook);
            // The init callback is cleared so a repeated init signal cannot start a second login,
            // and login handlers are attached only after init.
            _connector.OnInitCompleted = null;
            _connector.OnLoginCompleted += OnLoginCompleted;
            _connector.OnLoginFailed += OnLoginFailed;
            _connector.Login();
        }

        private void OnLoginFailed()
        {
            // A failed login still continues to Play, so the player reaches the main view without
            // a Facebook session.
            AppNotification.Current.Info(this, "Login was not successful");
            _connector.OnLoginFailed = null;
            Play();
        }

        private void OnLoginCompleted()
        {
            _connector.OnLoginCompleted = null;
            Play();
        }

        public void Play()
        {
			// If every blocking work is finished the main view opens now; otherwise the loading
			// indicator covers the wait and the same steps run in OnAllBlockingWorksFinished.
			if(BlockingWorkStateManager.Instance.IsAllWorksFinished())
			{
                _viewToggle.ShowView(typeof(MainView).Name);
                AdManager.Instance.ShowInterstitialOnStartIfAllowed();
            }
            else
			{
			    _viewToggle.ShowLoadingIndicator();
                BlockingWorkStateManager.Instance.AllFinished += OnAllBlockingWorksFinished;
			}
        }

        private void OnAllBlockingWorksFinished(object sender, EventArgs eventArgs)
        {
            JPLog.Debug("OnAllBlockingWorksFinished");
            _viewToggle.CloseLoadingIndicator();
            _viewToggle.ShowView(typeof(MainView).Name);
            AdManager.Instance.ShowInterstitialOnStartIfAllowed();
            // The handler removes itself, so one Play call leads to one view switch, not one per
            // later AllFinished event.
            BlockingWorkStateManager.Instance.AllFinished -= OnAllBlockingWorksFinished;
        }

    }
}
