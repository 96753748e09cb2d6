/*
 * Modal prompt asking the player to rate the app: the yes button opens the store page and records
 * AppRated in GameSettings, the other button just closes.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts
{
    public class RatingDialog : ModalDialog
    {
        public Button MayBeButton;
        public Button YesButton;

        protected override void OnAwake()
        {
            base.OnAwake();
            MayBeButton.onClick.AddListener(Close);
            YesButton.onClick.AddListener(GoToPlayStore);
        }

        private void GoToPlayStore()
        {
            Application.OpenURL(@"https://play.google.com/store/apps/details?id=com.meltazo.puzzle");
            // The flag is set as soon as the page is opened, whether or not a rating is actually
            // submitted.
            GameSettings.Instance.AppRated = true;
            Close();
        }

        private void OnEnable()
        {
            EnableModalDialog();
        }

        private void OnDisable()
        {
            DisableModalDialog();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
