/*
 * Keeps a navigation bar in step with the signed-in user and with the current tab. Start shows the
 * user from GameSettings or wires the social button to the sign-in dialog. It also subscribes to
 * authentication changes and wires the puzzles and settings buttons to ViewToggle by view type
 * name. HighlightButton stores a tab name that Update turns into a selected button every frame.
 */
using System;
using Assets.scripts.Kernel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts
{
    public class NavigationBar : JigsawBehaviour
    {
        public Button PuzzlesButton;
        public Button SettingsButton;
        public Button SocialButton;
        public Text LoginText;
        public RawImage Avatar;
        public GameObject AvatarDefault;
        public GameObject AvatarFrame;

        private ViewToggle _viewToggle;
        /// <summary>
        /// Starts empty, so Update selects nothing until HighlightButton is called; the compared
        /// names equal typeof(MainView).Name and typeof(SettingsView).Name.
        /// </summary>
        private string _currentTabName = string.Empty;

        public void HighlightButton(string viewName)
        {
            _currentTabName = viewName;
        }

        private void Start()
        {
            var user = GameSettings.Instance.User;
            if (user != null)
            {
                DisplayUser(user);
            }
            else
            {
                // The login handler is attached while nobody is signed in; OnAuthenticationChanged
                // removes it on sign-in and attaches it again on sign-out.
                SocialButton.onClick.AddListener(LoginOnclick);
            }
            // The handler lives on the GameSettings singleton, so OnDestroy must remove it.
            GameSettings.Instance.AuthenticationChanged += OnAuthenticationChanged;

            // Found once here; LoginOnclick and the button delegates depend on Start having run.
            _viewToggle = FindObjectOfType<ViewToggle>();
            this.SettingsButton.onClick.AddListener(delegate
            {
                this._viewToggle.ShowView(typeof (SettingsView).Name, null);
            });
            this.PuzzlesButton.onClick.AddListener(delegate
            {
                this._viewToggle.ShowView(typeof (MainView).Name, null);
            });
        }

        private void OnDestroy()
        {
            GameSettings.Instance.AuthenticationChanged -= OnAuthenticationChanged;
        }

        public void LoginOnclick()
        {
            JPLog.Debug("LoginOnclick");
            _viewToggle.ShowSocialDialog();
        }

        private void Update()
        {
            // Select is called every frame, so the current tab's button is selected again if focus
            // moves away.
            if (_currentTabName.Equals("MainView"))
            {
                PuzzlesButton.Select();
            }
            else if (_currentTabName.Equals("SettingsView"))
            {
                SettingsButton.Select();
            }
        }

        private void OnAuthenticationChanged(object sender,
            GameSettings.AuthenticationEventArgs args)
        {
            DisplayUser(args.AuthenticatedUser);
            // Removing first and re-adding only on sign-out keeps at most one login handler
            // attached, however often the event fires.
            SocialButton.onClick.RemoveListener(LoginOnclick);
            if (args.AuthenticatedUser == null)
                SocialButton.onClick.AddListener(LoginOnclick);
        }

        private void DisplayUser(User user)
        {
            if (LoginText != null)
            {
                // A null user (signed out) shows "Login" instead of a name.
                LoginText.text = user != null ? user.FirstName : "Login";
            }

            // The avatar images change only when the user has avatar data; otherwise they stay as
            // they were.
            if (Avatar != null && user != null && user.AvatarData != null)
            {
                AvatarDefault.SetActive(false);
                AvatarFrame.SetActive(true);
                Avatar.texture = ImageUtils.LoadTexture(user.AvatarData);
            }
        }

    public void Show()
    {
        if(!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
    }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
