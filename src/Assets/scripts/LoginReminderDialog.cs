namespace Assets.scripts
{
    /// <summary>
    /// Reminds a guest that signing in keeps the play histories; its buttons are wired in the
    /// scene to play with Facebook, play as guest, or close.
    /// </summary>
    public class LoginReminderDialog : ModalDialog
    {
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
