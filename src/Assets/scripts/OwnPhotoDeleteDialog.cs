/*
 * Confirms deletion of one of the player's own photos. Show records the list item and file name
 * and activates the dialog. Delete hides the item, removes the photo through OwnPuzzleManager and
 * its saved game by the same file name, then closes.
 */
using Assets.scripts.Kernel.OwnGallery;
using Assets.scripts.Kernel.Puzzles;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts
{
    public class OwnPhotoDeleteDialog : ModalDialog
    {
        public Button CancelButton;
        public Button DeleteButton;
        private GameObject _currentItem;
        private string _photoFileName;

        protected override void OnAwake()
        {
            base.OnAwake();
            DeleteButton.onClick.AddListener(Delete);
            CancelButton.onClick.AddListener(Close);
        }

        private void Delete()
        {
            // Relies on Show having set both fields; the item is only hidden here, not destroyed.
            _currentItem.SetActive(false);
            OwnPuzzleManager.Instance.DeleteOwnPhoto(_photoFileName);
            PuzzleGame.DeleteSaveGameByLocalFileName(_photoFileName);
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

        public void Show(GameObject item, string photoFileName)
        {
            gameObject.SetActive(true);
            _currentItem = item;
            _photoFileName = photoFileName;
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
