/*
 * Shows the player's locally stored photo puzzles as a scrolling list, one item per local image,
 * with an edit mode that reveals a delete button on each item. Enabling the view, adding a puzzle
 * or a change in authentication all call InitView, which reloads the image data, clears the
 * file-name-to-item map and rebuilds the list. InitializeNewItem fills that map as items are
 * created, and the edit mode and statistics callback read it. When a user is signed in, pack
 * statistics are requested, and the callback puts a piece-count badge on each item whose file name
 * has an own-photo statistic.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.scripts;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.OwnGallery;
using Assets.scripts.Kernel.Puzzles;
using Assets.scripts.Kernel.Stats;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts
{
    public class OwnPuzzleView : DynamicScrollView
    {
        public Button AddPuzzleButton;
        public Button EditButton;
        public Button DoneButton;

        /// <summary>
        /// Indexed by list position in InitializeNewItem, and replaced on every rebuild.
        /// </summary>
        private LocalImageData[] _imageDatas;
        private ViewToggle _viewToggle;

        /// <summary>
        /// Holds only items already created, keyed by image file name; Add throws if two images
        /// share a file name.
        /// </summary>
        private readonly Dictionary<string, GameObject> _itemsDictionary = new Dictionary<string, GameObject>();


        /// <summary>
        /// Buttons are wired once here, and the add button goes through the ViewToggle found in the
        /// scene.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();
            _viewToggle = FindObjectOfType<ViewToggle>();
            AddPuzzleButton.onClick.AddListener(() => _viewToggle.OpenGallery());
            EditButton.onClick.AddListener(OnEditClicked);
            DoneButton.onClick.AddListener(Done);
        }

        /// <summary>
        /// Delete listeners stay attached after leaving edit mode; only their buttons are hidden.
        /// </summary>
        private void Done()
        {
            DoneButton.gameObject.SetActive(false);
            EditButton.gameObject.SetActive(true);
            AddPuzzleButton.interactable = true;
            foreach (var fileName in _itemsDictionary.Keys)
            {
                var item = _itemsDictionary[fileName];
                var deleteButton = item.transform.FindChild("Delete").GetComponent<Button>();
                deleteButton.gameObject.SetActive(false);
            }

        }


        /// <summary>
        /// The add button is locked while editing so the list is not rebuilt under the visible
        /// delete buttons.
        /// </summary>
        private void OnEditClicked()
        {
            AddPuzzleButton.interactable = false;
            DoneButton.gameObject.SetActive(true);
            EditButton.gameObject.SetActive(false);

            foreach (var fileName in _itemsDictionary.Keys)
            {
                var item = _itemsDictionary[fileName];
                var deleteButton = item.transform.FindChild("Delete").GetComponent<Button>();
                deleteButton.gameObject.SetActive(true);
                // The listener of an earlier edit session is replaced, so one tap deletes once.
                deleteButton.onClick.RemoveAllListeners();
                deleteButton.onClick.AddListener(() => Delete(item, fileName));
            }
        }

        /// <summary>
        /// Only the confirmation dialog is opened here, with the item and file name; this view
        /// removes nothing itself.
        /// </summary>
        private void Delete(GameObject item, string photoFileName)
        {
            _viewToggle.ShowOwnPhotoDeleteDialog(item, photoFileName);
        }

        /// <summary>
        /// Subscribing before the rebuild keeps later additions and logins in step; OnDisable
        /// removes the same handlers, so a hidden view does not rebuild.
        /// </summary>
        private void OnEnable()
        {
            OwnPuzzleManager.Instance.OnOwnPuzzleAdded += OnOwnPuzzleAdded;
            GameSettings.Instance.AuthenticationChanged += OnAuthenticationChanged;
            InitView();

        }

        private void OnDisable()
        {
            OwnPuzzleManager.Instance.OnOwnPuzzleAdded -= OnOwnPuzzleAdded;
            GameSettings.Instance.AuthenticationChanged -= OnAuthenticationChanged;
        }

        private void OnOwnPuzzleAdded(object sender, OwnPuzzleManager.OwnPuzzleAddedEventArgs eventArgs)
        {
            InitView();
        }

        private void OnAuthenticationChanged(object sender, GameSettings.AuthenticationEventArgs args)
        {
            InitView();
        }

        private void InitView()
        {
            _imageDatas = OwnPuzzleManager.LoadAllLocalImageData();

            // The map must be cleared before InitializeList, because new items Add their file
            // names again and stale keys would make Add throw.
            _itemsDictionary.Clear();
            InitializeList(_imageDatas.Length);

            var manager = new StatisticManager();
            // Without a signed-in user no statistics are fetched and no badge is shown.
            if (GameSettings.Instance.User != null)
            {
                var userId = GameSettings.Instance.User.UserId;
                manager.GetAllPackStatistic(userId, this, OnHistorySuccessAvailable);
            }

        }

        protected override GameObject InitializeNewItem(int position)
        {
            var item = Instantiate(ItemPrototype);
            var imageData = _imageDatas[position];

            // The closures below capture this image's data, so each item opens its own dialog.
            _itemsDictionary.Add(imageData.FileName, item);
            var itemButton = item.gameObject.GetComponent<Button>();

            // A non-null result makes the item resume that game; otherwise it opens the setup
            // dialog.
            var load = PuzzleGame.LoadByLocalImagePath(imageData.FilePath);
            if (load != null)
            {
                GameObject saveGameIndicator = item.transform.FindChild("SaveGameIndicator").gameObject;
                saveGameIndicator.SetActive(true);
                
                itemButton.onClick.AddListener(() => _viewToggle.ShowResumeDialog(imageData, load));
            }
            else
            {
                itemButton.onClick.AddListener(() => _viewToggle.ShowSetupDialog(imageData));
            }


            GameObject pictureImage = item.transform.FindChild("Picture").gameObject;
            RawImage uiImage = (RawImage)pictureImage.GetComponent(typeof(RawImage)); ;
            // The texture is loaded from the file synchronously while the item is built.
            uiImage.texture = ImageUtils.LoadTexture(imageData.FilePath);

            return item;
        }

        public void OnHistorySuccessAvailable(object sender, PackStatsLoadedEventArgs args)
        {
            var packStatistics = args.AllStats;

            // The statistic with a null pack id is taken as the own-photo entry; FirstOrDefault
            // uses the first if several exist.
            var ownPackStat = packStatistics.FirstOrDefault(statistic => statistic.PackId == null);
            if (ownPackStat != null)
            {
                foreach (var fileName in _itemsDictionary.Keys)
                {
                    // SingleOrDefault throws if two photo statistics carry the same file name.
                    var stats = ownPackStat.PhotoStatisticList.SingleOrDefault(statistics => statistics.LocalFileName == fileName);
                    if (stats != null)
                    {
                        var item = _itemsDictionary[fileName];
                        var badge = item.transform.FindChild("Badge").gameObject;
                        badge.SetActive(true);

                        var pieceNumGo = item.transform.FindChild("Badge/HorizontalLayout/PieceNumber").gameObject;
                        var pakcPiecess = pieceNumGo.GetComponent<Text>();
                        pakcPiecess.text = stats.NumberOfPieces.ToString();
                        
                        // The rotation icon is made interactable only for puzzles solved with
                        // rotation; otherwise it keeps the prototype's state.
                        if (stats.SolvedWithRotation)
                        {
                            var rotationGo = item.transform.FindChild("Badge/HorizontalLayout/RotationIcon").gameObject;
                            var rotationButton = rotationGo.GetComponent<Button>();
                            rotationButton.interactable = true;
                        }


                    }
                }
            }


        }
    }
}
